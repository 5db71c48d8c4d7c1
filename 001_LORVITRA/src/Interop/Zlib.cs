using System;
using System.Runtime.InteropServices;

namespace LORVITRA.Interop
{
	/// <summary>
	/// Interface to the 'ZLib' compression library a library which offers services for data de/compression.
	/// </summary>
	/// <remarks>
	/// Copy of 'SharpZLib' its quite simple and straight 1:1 mapping of C to C#
	/// </remarks>
	public sealed class Zlib
	{
		#region Products

		/// <summary>
		/// The version of 'zlib' supported by this wrapper.
		/// </summary>
		public const string Version = "1.2.1";

		#endregion

		#region Construction

		/// <summary>
		/// Private so the class serves only as a holder for static imports and is never
		/// instantiated.
		/// </summary>
		private Zlib()
		{
		}

		#endregion

		#region Library Imports

		/// <summary> zlibVersion </summary>
		[DllImport("zlib1", CharSet=CharSet.Ansi, SetLastError=true)]
		public static extern IntPtr zlibVersion();
		/// <summary> deflate </summary>
		[DllImport("zlib1", CharSet=CharSet.Ansi, SetLastError=true)]
		public static extern int deflate(ref ZlibStructs.z_stream strm, int flush);
		/// <summary> deflateEnd </summary>
		[DllImport("zlib1", CharSet=CharSet.Ansi, SetLastError=true)]
		public static extern int deflateEnd(ref ZlibStructs.z_stream strm);
		/// <summary> inflate </summary>
		[DllImport("zlib1", CharSet=CharSet.Ansi, SetLastError=true)]
		public static extern int inflate(ref ZlibStructs.z_stream strm, int flush);
		/// <summary> inflateEnd </summary>
		[DllImport("zlib1", CharSet=CharSet.Ansi, SetLastError=true)]
		public static extern int inflateEnd(ref ZlibStructs.z_stream strm);
		/// <summary> deflateSetDictionary </summary>
		[DllImport("zlib1", CharSet=CharSet.Ansi, SetLastError=true)]
		public static extern int deflateSetDictionary(ref ZlibStructs.z_stream strm, IntPtr dictionary, uint dictLength);
		/// <summary> deflateCopy </summary>
		[DllImport("zlib1", CharSet=CharSet.Ansi, SetLastError=true)]
		public static extern int deflateCopy(ref ZlibStructs.z_stream dest, ref ZlibStructs.z_stream source);
		/// <summary> deflateReset </summary>
		[DllImport("zlib1", CharSet=CharSet.Ansi, SetLastError=true)]
		public static extern int deflateReset(ref ZlibStructs.z_stream strm);
		/// <summary> deflateParams </summary>
		[DllImport("zlib1", CharSet=CharSet.Ansi, SetLastError=true)]
		public static extern int deflateParams(ref ZlibStructs.z_stream strm, int level, int strategy);
		/// <summary> deflateBound </summary>
		[DllImport("zlib1", CharSet=CharSet.Ansi, SetLastError=true)]
		public static extern uint deflateBound(ref ZlibStructs.z_stream strm, uint sourceLen);
		/// <summary> deflatePrime </summary>
		[DllImport("zlib1", CharSet=CharSet.Ansi, SetLastError=true)]
		public static extern int deflatePrime(ref ZlibStructs.z_stream strm, int bits, int value);
		/// <summary> inflateSetDictionary </summary>
		[DllImport("zlib1", CharSet=CharSet.Ansi, SetLastError=true)]
		public static extern int inflateSetDictionary(ref ZlibStructs.z_stream strm, IntPtr dictionary, uint dictLength);
		/// <summary> inflateSync </summary>
		[DllImport("zlib1", CharSet=CharSet.Ansi, SetLastError=true)]
		public static extern int inflateSync(ref ZlibStructs.z_stream strm);
		/// <summary> inflateCopy </summary>
		[DllImport("zlib1", CharSet=CharSet.Ansi, SetLastError=true)]
		public static extern int inflateCopy(ref ZlibStructs.z_stream dest, ref ZlibStructs.z_stream source);
		/// <summary> inflateReset </summary>
		[DllImport("zlib1", CharSet=CharSet.Ansi, SetLastError=true)]
		public static extern int inflateReset(ref ZlibStructs.z_stream strm);
		/// <summary> zlibCompileFlags </summary>
		[DllImport("zlib1", CharSet=CharSet.Ansi, SetLastError=true)]
		public static extern uint zlibCompileFlags();
		/// <summary> compress </summary>
		[DllImport("zlib1", CharSet=CharSet.Ansi, SetLastError=true)]
		public static extern int compress(IntPtr dest, ref uint destLen, IntPtr source, uint sourceLen);
		/// <summary> compress2 </summary>
		[DllImport("zlib1", CharSet=CharSet.Ansi, SetLastError=true)]
		public static extern int compress2(byte[] dest, ref uint destLen, byte[] source, uint sourceLen, int level);
		/// <summary> compressBound </summary>
		[DllImport("zlib1", CharSet=CharSet.Ansi, SetLastError=true)]
		public static extern uint compressBound(uint sourceLen);
		/// <summary> uncompress </summary>
		[DllImport("zlib1", CharSet=CharSet.Ansi, SetLastError=true)]
		public static extern int uncompress(byte[] dest, ref uint destLen, byte[] source, uint sourceLen);
		/// <summary> gzopen </summary>
		[DllImport("zlib1", CharSet=CharSet.Ansi, SetLastError=true)]
		public static extern IntPtr gzopen(string path, string mode);
		/// <summary> gzsetparams </summary>
		[DllImport("zlib1", CharSet=CharSet.Ansi, SetLastError=true)]
		public static extern int gzsetparams(IntPtr file, int level, int strategy);
		/// <summary> gzread </summary>
		[DllImport("zlib1", CharSet=CharSet.Ansi, SetLastError=true)]
		public static extern int gzread(IntPtr file, byte[] buf, uint len);
		/// <summary> gzwrite </summary>
		[DllImport("zlib1", CharSet=CharSet.Ansi, SetLastError=true)]
		public static extern int gzwrite(IntPtr file, byte[] buf, uint len);
		/// <summary> gzputs </summary>
		[DllImport("zlib1", CharSet=CharSet.Ansi, SetLastError=true)]
		public static extern int gzputs(IntPtr file, string s);
		/// <summary> gzgets </summary>
		[DllImport("zlib1", CharSet=CharSet.Ansi, SetLastError=true)]
		public static extern IntPtr gzgets(IntPtr file, byte[] buf, int len);
		/// <summary> gzputc </summary>
		[DllImport("zlib1", CharSet=CharSet.Ansi, SetLastError=true)]
		public static extern int gzputc(IntPtr file, int c);
		/// <summary> gzgetc </summary>
		[DllImport("zlib1", CharSet=CharSet.Ansi, SetLastError=true)]
		public static extern int gzgetc(IntPtr file);
		/// <summary> gzungetc </summary>
		[DllImport("zlib1", CharSet=CharSet.Ansi, SetLastError=true)]
		public static extern int gzungetc(int c, IntPtr file);
		/// <summary> gzflush </summary>
		[DllImport("zlib1", CharSet=CharSet.Ansi, SetLastError=true)]
		public static extern int gzflush(IntPtr file, int flush);
		/// <summary> gzseek </summary>
		[DllImport("zlib1", CharSet=CharSet.Ansi, SetLastError=true)]
		public static extern int gzseek(IntPtr file, int offset, int whence);
		/// <summary> gzrewind </summary>
		[DllImport("zlib1", CharSet=CharSet.Ansi, SetLastError=true)]
		public static extern int gzrewind(IntPtr file);
		/// <summary> gztell </summary>
		[DllImport("zlib1", CharSet=CharSet.Ansi, SetLastError=true)]
		public static extern uint gztell(IntPtr file);
		/// <summary> gzeof </summary>
		[DllImport("zlib1", CharSet=CharSet.Ansi, SetLastError=true)]
		public static extern int gzeof(IntPtr file);
		/// <summary> gzclose </summary>
		[DllImport("zlib1", CharSet=CharSet.Ansi, SetLastError=true)]
		public static extern int gzclose(IntPtr file);
		/// <summary> gzerror </summary>
		[DllImport("zlib1", CharSet=CharSet.Ansi, SetLastError=true)]
		public static extern IntPtr gzerror(IntPtr file, out int errnum);
		/// <summary> gzclearerr </summary>
		[DllImport("zlib1", CharSet=CharSet.Ansi, SetLastError=true)]
		public static extern void gzclearerr(IntPtr file);
		/// <summary> adler32 </summary>
		[DllImport("zlib1", CharSet=CharSet.Ansi, SetLastError=true)]
		public static extern uint adler32(uint adler, byte[] buf, uint len);
		/// <summary> crc32 </summary>
		[DllImport("zlib1", CharSet=CharSet.Ansi, SetLastError=true)]
		public static extern uint crc32(uint crc, byte[] buf, uint len);
		/// <summary> deflateInit_ </summary>
		[DllImport("zlib1", CharSet=CharSet.Ansi, SetLastError=true)]
		public static extern int deflateInit_(ref ZlibStructs.z_stream strm, int level, string version, int stream_size);
		/// <summary> inflateInit_ </summary>
		[DllImport("zlib1", CharSet=CharSet.Ansi, SetLastError=true)]
		public static extern int inflateInit_(ref ZlibStructs.z_stream strm, string version, int stream_size);
		/// <summary> deflateInit2_ </summary>
		[DllImport("zlib1", CharSet=CharSet.Ansi, SetLastError=true)]
		public static extern int deflateInit2_(ref ZlibStructs.z_stream strm, int level, int method, int windowBits,
			int memLevel, int strategy, string version, int stream_size);
		/// <summary> inflateInit2_ </summary>
		[DllImport("zlib1", CharSet=CharSet.Ansi, SetLastError=true)]
		public static extern int inflateInit2_(ref ZlibStructs.z_stream strm, int windowBits, string version, int stream_size);
		/// <summary> inflateBackInit_ </summary>
		[DllImport("zlib1", CharSet=CharSet.Ansi, SetLastError=true)]
		public static extern int inflateBackInit_(ref ZlibStructs.z_stream strm, int windowBits, IntPtr window,
			string version, int stream_size);

		#endregion
    }
}
