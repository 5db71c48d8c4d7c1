using System;
using System.IO;

namespace LORVITRA.IO.Compression.Zlib {
	/// <summary>
	/// Implements a <see cref="Stream" /> compatible wrapper for the zlib compression
	/// library.
	/// </summary>
	public class ZlibCompressionStream : Stream {

		// The inner stream to either read compressed data from, or write
		// compressed data to.
		private Stream _InnerStream;

		// The mode of this stream, i.e. either for reading or writing.
		private ZlibStreamMode _Mode;

		// Our compression manager that does the actual compression/uncompression.
		private ZlibCompressionManager _Manager;

		// Tracks our position for the rest of the stream
		private long _Position;

		/// <summary>
		/// Create a <see cref="ZlibCompressionStream" /> with the given parameters.
		/// </summary>
		/// <param name="innerStream">The stream to read compressed data from, or write compressed data to</param>
		/// <param name="mode">Specifies whether this stream can be read from or written to</param>
		/// <param name="inputBufferSize">The input buffer size to use with the compression stream</param>
		/// <param name="outputBufferSize">The output buffer size to use with the compression stream</param>
		/// <param name="compressionLevel">Indicates the degree to which the data should be compressed.</param>
		/// <param name="writeHeader">Indicates whether to write the zlib header or not</param>
		public ZlibCompressionStream(Stream innerStream, ZlibStreamMode mode, int inputBufferSize, int outputBufferSize, ZlibCompressionLevel compressionLevel, bool writeHeader) {
			if (innerStream == null)
				throw new ArgumentNullException("innerStream");
			// Both buffer sizes must be at least 256 bytes. They are checked before the manager is
			// created, so a bad size leaves nothing to dispose.
			if (inputBufferSize < 256)
				throw new ArgumentOutOfRangeException("inputBufferSize");
			if (outputBufferSize < 256)
				throw new ArgumentOutOfRangeException("outputBufferSize");

			this._InnerStream = innerStream;
			// The manager is not told the mode. Direction comes only from whether Read or Write
			// drives it.
			this._Manager = new ZlibCompressionManager(inputBufferSize, outputBufferSize, compressionLevel, writeHeader);
			this._Mode = mode;
			// Position counts uncompressed bytes given to or taken from the caller, not bytes
			// moved on the inner stream.
			this._Position = 0;
		}

		/// <summary>
		/// Create a <see cref="ZlibCompressionStream" /> with the given parameters.
		/// </summary>
		/// <param name="innerStream">The stream to read compressed data from, or write compressed data to</param>
		/// <param name="mode">Specifies whether this stream can be read from or written to</param>
		/// <param name="inputBufferSize">The input buffer size to use with the compression stream</param>
		/// <param name="outputBufferSize">The output buffer size to use with the compression stream</param>
		/// <param name="compressionLevel">Indicates the degree to which the data should be compressed.</param>
		public ZlibCompressionStream(Stream innerStream, ZlibStreamMode mode, int inputBufferSize, int outputBufferSize, ZlibCompressionLevel compressionLevel) : this(innerStream, mode, inputBufferSize, outputBufferSize, compressionLevel, true) {}

		/// <summary>
		/// Create a <see cref="ZlibCompressionStream" /> with the given parameters.
		/// </summary>
		/// <param name="innerStream">The stream to read compressed data from, or write compressed data to</param>
		/// <param name="mode">Specifies whether this stream can be read from or written to</param>
		/// <param name="inputBufferSize">The input buffer size to use with the compression stream</param>
		/// <param name="outputBufferSize">The output buffer size to use with the compression stream</param>
		public ZlibCompressionStream(Stream innerStream, ZlibStreamMode mode, int inputBufferSize, int outputBufferSize) : this(innerStream, mode, inputBufferSize, outputBufferSize, ZlibCompressionLevel.Level9, true) {}

		/// <summary>
		/// Create a <see cref="ZlibCompressionStream" /> with the given parameters.
		/// </summary>
		/// <param name="innerStream">The stream to read compressed data from, or write compressed data to</param>
		/// <param name="mode">Specifies whether this stream can be read from or written to</param>
		public ZlibCompressionStream(Stream innerStream, ZlibStreamMode mode) : this(innerStream, mode, 32768, 32768, ZlibCompressionLevel.Level9, true) {}

		/// <summary>
		/// Create a <see cref="ZlibCompressionStream" /> with the given parameters.
		/// </summary>
		/// <param name="innerStream">The stream to write compressed data to</param>
		public ZlibCompressionStream(Stream innerStream) : this(innerStream, ZlibStreamMode.Write, 32768, 32768, ZlibCompressionLevel.Level9, true) {}

		/// <summary>
		/// Create a <see cref="ZlibCompressionStream" /> with the given parameters.
		/// </summary>
		/// <param name="innerStream">The stream to write compressed data to</param>
		/// <param name="compressionLevel">Indicates the degree to which the data should be compressed.</param>
		public ZlibCompressionStream(Stream innerStream, ZlibCompressionLevel compressionLevel) : this(innerStream, ZlibStreamMode.Write, 32768, 32768, compressionLevel, true) {}

		/// <summary>
		/// Return true if this stream can be read, else false
		/// </summary>
		public override bool CanRead {
			// The mode is fixed at construction, so a stream is never both readable and writable.
			get { return this._Mode == ZlibStreamMode.Read; }
		}

		/// <summary>
		/// Return true if this stream can be written to, else false
		/// </summary>
		public override bool CanWrite {
			get { return this._Mode == ZlibStreamMode.Write; }
		}

		/// <summary>
		/// Return false
		/// </summary>
		public override bool CanSeek {
			get { return false; }
		}

		/// <summary>
		/// Throws an exception
		/// </summary>
		public override long Length {
			get {
				throw new NotSupportedException(this.GetType().Name + " does not support Length");
			}
		}

		/// <summary>
		/// Gets the current position of the stream; setting it throws an exception
		/// </summary>
		public override long Position {
			// This is the number of uncompressed bytes passed through so far.
			get { return this._Position; }
			set { throw new NotSupportedException(this.GetType().Name + " does not support setting the Position"); }
		}

		/// <summary>
		/// Reads uncompressed bytes from this stream, and retrieves them into the
		/// given buffer.
		/// </summary>
		/// <param name="buffer">The buffer to retrieve the uncompressed data into.</param>
		/// <param name="offset">The offset within the buffer to store the data</param>
		/// <param name="count">The maximum number of bytes to read</param>
		/// <returns>The number of uncompressed bytes read from this stream</returns>
		private int InternalRead(byte[] buffer, int offset, int count) {
			int read = 0;
			bool finished = false;

			// Stop once the caller's count is filled, or once the manager reports a finished flush
			// after the inner stream ran dry.
			while(count > 0 && !finished) {
				// Refill only after earlier input is used up. Each inner read is then at most
				// InputBufferSize bytes; with the 32768 default, 100000 compressed bytes need at
				// least four reads.
				if (!this._Manager.HasInput) {
					byte[] input = new byte[this._Manager.InputBufferSize];
					int amtRead = this._InnerStream.Read(input, 0, input.Length);
					// A zero-byte read means the inner stream has ended. Nothing is added, so
					// HasInput stays false and the manager is flushed below.
					if (amtRead > 0) {
						int actualRead = this._Manager.AddInput(input, 0, amtRead);
						// The manager had no input and the chunk is no larger than
						// InputBufferSize, so all of it is expected to be taken.
						System.Diagnostics.Debug.Assert(amtRead == actualRead);
					}
				}

				// Flush returning true means nothing is left. The loop ends after any remaining
				// output is copied in this pass.
				if (this._Manager.HasInput)
					this._Manager.Compress();
				else if (this._Manager.Flush())
					finished = true;

				if (this._Manager.HasOutput) {
					// The output is capped at count so the caller's buffer cannot overrun. Any
					// surplus stays queued for the next Read.
					byte[] output = this._Manager.GetOutput(count);
					System.Diagnostics.Debug.Assert(output.Length <= count);

					// An empty result stops the loop rather than spinning with no progress.
					if (output.Length > 0) {
						Array.Copy(output, 0, buffer, offset, output.Length);
						read += output.Length;
						count -= output.Length;
						offset += output.Length;
						this._Position += output.Length;
					}
					else
						break;
				}
			}

			// A count of zero returns 0 without touching the inner stream. At the end of data,
			// fewer than count bytes, possibly 0, are returned.
			return read;
		}

		/// <summary>
		/// Writes the given data to be compressed by the manager.  If necessary,
		/// we will flush the internal output buffers to our underlying stream
		/// to ensure we have room to queue any remaining compression input.
		/// </summary>
		/// <param name="buffer">The buffer to write from</param>
		/// <param name="offset">The offset into the buffer to start writing from</param>
		/// <param name="count">The amount of bytes to write to this stream</param>
		private void InternalWrite(byte[] buffer, int offset, int count) {
			while(count > 0) {
				// Take new input only once the previous chunk is consumed. For example, 70000
				// bytes with a 32768 input buffer go in as 32768, 32768 and 4464.
				if (!this._Manager.HasInput) {
					int attemptLength = Math.Min(count, this._Manager.InputBufferSize);
					int willWriteLength = this._Manager.AddInput(buffer, offset, attemptLength);

					// A partly accepted chunk would silently drop bytes, so throw before offset,
					// count or Position move past it.
					if (willWriteLength < attemptLength)
						throw new IOException("Unable to complete write to compression buffers");

					offset += attemptLength;
					count -= attemptLength;
					this._Position += attemptLength;
				}

				// At this point, we have our input buffer full, so compress it
				this._Manager.Compress();

				// Flush our output buffer to our underlying stream.
				InternalFlush();
			}
		}

		/// <summary>
		/// InternalFlush will flush any remaining bytes in our compression buffer
		/// to our underlying stream.
		/// </summary>
		private void InternalFlush() {
			// Debug.Assert is checked only in debug builds. Callers must keep this to write mode.
			System.Diagnostics.Debug.Assert(this._Mode == ZlibStreamMode.Write);

			if (this._Manager.HasOutput) {
				// Without a limit, all pending output is taken, so it is written in one call.
				byte[] output = this._Manager.GetOutput();

				if (output.Length > 0)
					this._InnerStream.Write(output, 0, output.Length);
			}
		}

		/// <summary>
		/// Flushes all the pending data from our compression buffer to our underlying
		/// stream.  This will not flush any data if this object is opened for reading,
		/// since that would provide us with a chance to add data back to our compression
		/// buffer.
		/// </summary>
		public override void Flush() {
			if (this._Mode == ZlibStreamMode.Write) {
				// Flush returns true only when nothing remains. Each false pass moves pending
				// output to the inner stream before asking again.
				while(!this._Manager.Flush())
					InternalFlush();
			}
		}

		/// <summary>
		/// Read uncompressed data from the stream, reading a maximum of count bytes,
		/// copying the result into buffer starting at offset.  Returns the number
		/// of bytes actually written to buffer
		/// </summary>
		/// <param name="buffer">The buffer to write uncompressed data to.</param>
		/// <param name="offset">The offset into the buffer to start writing from</param>
		/// <param name="count">The maximum number of bytes to read from this stream</param>
		/// <returns>The number of bytes written to buffer</returns>
		public override int Read(byte[] buffer, int offset, int count) {
			if (buffer == null)
				throw new ArgumentNullException("buffer");
			// offset must index an element of buffer, and offset + count must not pass its end.
			if (offset < 0 || offset >= buffer.Length)
				throw new ArgumentOutOfRangeException("offset");
			if (count < 0 || offset + count > buffer.Length)
				throw new ArgumentOutOfRangeException("count");
			// The arguments are checked before the mode, so bad arguments raise argument errors
			// whatever the mode.
			if (this._Mode == ZlibStreamMode.Read)
				return InternalRead(buffer, offset, count);
			else
				throw new NotSupportedException("This " + this.GetType().Name + " has been opened for writing, cannot read from this stream");
		}

		/// <summary>
		/// Write uncompressed bytes to this stream, copied from buffer starting at
		/// the given offset and writing count bytes.
		/// </summary>
		/// <param name="buffer">The buffer to fetch uncompressed data from.</param>
		/// <param name="offset">The offset within the buffer to start copying data from</param>
		/// <param name="count">The maximum number of bytes to write</param>
		public override void Write(byte[] buffer, int offset, int count) {
			if (this._Mode == ZlibStreamMode.Write)
				InternalWrite(buffer, offset, count);
			else
				throw new NotSupportedException("This " + this.GetType().Name + " has been opened for reading, cannot write to this stream");
		}

		/// <summary>
		/// Throws an exception
		/// </summary>
		/// <param name="offset">unused</param>
		/// <param name="origin">unused</param>
		/// <returns>unused</returns>
		public override long Seek(long offset, SeekOrigin origin) {
			throw new NotSupportedException(this.GetType().Name + " does not support Seek");
		}

		/// <summary>
		/// Throws an exception
		/// </summary>
		/// <param name="value">unused</param>
		public override void SetLength(long value) {
			throw new NotSupportedException(this.GetType().Name + " does not support SetLength");
		}

		/// <summary>
		/// Close the stream, and ensure we have freed any (managed and unmanaged)
		/// resources assosiated with this class.
		/// </summary>
		public override void Close() {
			// _Manager is null after the first Close, so later calls do nothing. The flush must
			// come before Dispose so queued compressed bytes reach the inner stream. The inner
			// stream itself is not closed here.
			if (this._Manager != null) {
				Flush();
				this._Manager.Dispose();
				this._Manager = null;
			}
		}
	}
}
