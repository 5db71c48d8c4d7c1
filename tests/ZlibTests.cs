/*
 * Checks the Zlib compression stream against the framework's DeflateStream. Data is compressed
 * through ZlibCompressionStream in write or read mode, then inflated by DeflateStream after
 * skipping the two-byte zlib header when one was written. The tests compare round trips, sizes
 * across levels, the header's first byte, and the mode and argument checks.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using LORVITRA.IO.Compression.Zlib;
using Xunit;

namespace LORVITRA.Tests
{
	public class ZlibTests
	{
		/// <summary>
		/// Fixed seed gives repeatable data: 4096-byte blocks cycle in threes, the first random and
		/// the next two repeating text, mixing incompressible and compressible parts.
		/// </summary>
		static byte[] MixedData(int size)
		{
			byte[] data = new byte[size];
			Random random = new Random(7);
			byte[] text = Encoding.ASCII.GetBytes("the quick brown fox jumps over the lazy dog ");
			for (int i = 0; i < size; i++)
				data[i] = (i / 4096) % 3 == 0 ? (byte)random.Next(256) : text[i % text.Length];
			return data;
		}

		static byte[] Compress(byte[] data, ZlibCompressionLevel level, bool writeHeader)
		{
			MemoryStream inner = new MemoryStream();
			ZlibCompressionStream zlib = new ZlibCompressionStream(inner, ZlibStreamMode.Write, 4096, 1024, level, writeHeader);
			// Writes in 7001-byte chunks, which match neither the data blocks nor the buffers; the
			// last chunk is whatever remains.
			for (int offset = 0; offset < data.Length; offset += 7001)
				zlib.Write(data, offset, Math.Min(7001, data.Length - offset));
			// Closing before reading inner ensures buffered compressed output has been written to
			// it.
			zlib.Close();
			return inner.ToArray();
		}

		static byte[] Inflate(byte[] compressed, int skip)
		{
			MemoryStream result = new MemoryStream();
			using (DeflateStream deflate = new DeflateStream(new MemoryStream(compressed, skip, compressed.Length - skip), CompressionMode.Decompress))
				deflate.CopyTo(result);
			return result.ToArray();
		}

		[Fact]
		public void WrittenDataReachesTheInnerStreamCompressed()
		{
			byte[] data = MixedData(200 * 1024);
			byte[] compressed = Compress(data, ZlibCompressionLevel.Level9, true);
			Assert.True(compressed.Length < data.Length);
			// 0x78 is the usual first zlib header byte: method 8 (deflate) with a 32K window.
			Assert.Equal(0x78, compressed[0]);
			Assert.Equal(data, Inflate(compressed, 2));
		}

		[Fact]
		public void HeaderLevelsAndReadMode()
		{
			byte[] data = MixedData(50 * 1024);
			byte[] raw = Compress(data, ZlibCompressionLevel.Level9, false);
			Assert.Equal(data, Inflate(raw, 0));
			// Level0 output must exceed Level9 output for the same data, showing the level reaches
			// the compressor.
			Assert.True(Compress(data, ZlibCompressionLevel.Level0, true).Length > Compress(data, ZlibCompressionLevel.Level9, true).Length);

			// In read mode the stream reads plain data from its inner stream and returns
			// compressed bytes, gathered here through 300-byte reads.
			ZlibCompressionStream reader = new ZlibCompressionStream(new MemoryStream(data), ZlibStreamMode.Read, 1024, 512, ZlibCompressionLevel.Level6, true);
			MemoryStream compressed = new MemoryStream();
			byte[] buffer = new byte[300];
			int read;
			while ((read = reader.Read(buffer, 0, buffer.Length)) > 0)
				compressed.Write(buffer, 0, read);
			reader.Close();
			Assert.True(compressed.Length < data.Length);
			Assert.Equal(data, Inflate(compressed.ToArray(), 2));
		}

		[Fact]
		public void ModesAndBufferSizesAreChecked()
		{
			using (ZlibCompressionStream writer = new ZlibCompressionStream(new MemoryStream()))
				Assert.Throws<NotSupportedException>(() => writer.Read(new byte[10], 0, 10));
			using (ZlibCompressionStream reader = new ZlibCompressionStream(new MemoryStream(), ZlibStreamMode.Read))
				Assert.Throws<NotSupportedException>(() => reader.Write(new byte[10], 0, 10));
			// A third argument of 255 is out of range, so the constructor throws.
			Assert.Throws<ArgumentOutOfRangeException>(() => new ZlibCompressionStream(new MemoryStream(), ZlibStreamMode.Write, 255, 1024));
		}
	}
}
