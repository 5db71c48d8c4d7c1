using System;
using System.Runtime.InteropServices;
using LORVITRA.Interop;

namespace LORVITRA.IO.Compression.Zlib {
	/// <summary>
	/// Runs zlib's deflate over an input and an output buffer, both pinned for zlib. Input is queued
	/// with AddInput, compressed with Compress (and Flush at the end), and the output is taken with
	/// GetOutput.
	/// </summary>
	internal class ZlibCompressionManager : IDisposable {

		private ZlibStructs.z_stream _Stream;
		private bool _Initialized;
		private bool _Finished;

		private byte[] _Input;
		private GCHandle _InputHandle;
		private int _InputStart;
		private int _InputCount;

		private byte[] _Output;
		private GCHandle _OutputHandle;
		private int _OutputStart;
		private int _OutputCount;

		public ZlibCompressionManager(int inputBufferSize, int outputBufferSize, ZlibCompressionLevel level, bool writeHeader) {
			this._Input = new byte[inputBufferSize];
			this._Output = new byte[outputBufferSize];
			this._InputHandle = GCHandle.Alloc(this._Input, GCHandleType.Pinned);
			this._OutputHandle = GCHandle.Alloc(this._Output, GCHandleType.Pinned);

			// Negative window bits give raw deflate, without the zlib header and checksum
			int windowBits = writeHeader ? 15 : -15;
			try {
				CheckResult(Interop.Zlib.deflateInit2_(ref this._Stream, (int)level, ZlibConsts.Z_DEFLATED, windowBits, 8,
					ZlibConsts.Z_DEFAULT_STRATEGY, Interop.Zlib.Version, Marshal.SizeOf(typeof(ZlibStructs.z_stream))));
			}
			catch {
				FreeBuffers();
				throw;
			}
			this._Initialized = true;
		}

		public int InputBufferSize {
			get { return this._Input.Length; }
		}

		public bool HasInput {
			get { return this._InputCount > 0; }
		}

		public bool HasOutput {
			get { return this._OutputCount > 0; }
		}

		/// <summary>
		/// Queues input, taking at most the free room of the input buffer; returns how many bytes
		/// were taken.
		/// </summary>
		public int AddInput(byte[] buffer, int offset, int count) {
			if (buffer == null)
				throw new ArgumentNullException("buffer");
			if (offset < 0 || count < 0 || offset + count > buffer.Length)
				throw new ArgumentOutOfRangeException("count");

			// Move pending input to the front so all the free room is in one piece
			if (this._InputStart > 0) {
				Array.Copy(this._Input, this._InputStart, this._Input, 0, this._InputCount);
				this._InputStart = 0;
			}
			int taken = Math.Min(count, this._Input.Length - this._InputCount);
			Array.Copy(buffer, offset, this._Input, this._InputCount, taken);
			this._InputCount += taken;
			return taken;
		}

		/// <summary>
		/// Compresses pending input into the output buffer, without flushing.
		/// </summary>
		public void Compress() {
			Deflate(ZlibConsts.Z_NO_FLUSH);
		}

		/// <summary>
		/// Finishes the stream; returns true only once zlib has ended it and no output is left to take.
		/// </summary>
		public bool Flush() {
			if (!this._Finished && Deflate(ZlibConsts.Z_FINISH) == ZlibConsts.Z_STREAM_END)
				this._Finished = true;
			return this._Finished && !this.HasOutput;
		}

		/// <summary>
		/// Hands over all pending output.
		/// </summary>
		public byte[] GetOutput() {
			return GetOutput(this._OutputCount);
		}

		/// <summary>
		/// Hands over at most max bytes of pending output.
		/// </summary>
		public byte[] GetOutput(int max) {
			if (max < 0)
				throw new ArgumentOutOfRangeException("max");
			int count = Math.Min(max, this._OutputCount);
			byte[] result = new byte[count];
			Array.Copy(this._Output, this._OutputStart, result, 0, count);
			this._OutputStart += count;
			this._OutputCount -= count;
			if (this._OutputCount == 0)
				this._OutputStart = 0;
			return result;
		}

		private int Deflate(int flush) {
			if (!this._Initialized)
				throw new ObjectDisposedException(this.GetType().Name);
			// Output that has not been taken yet stays; zlib writes after it
			int outputEnd = this._OutputStart + this._OutputCount;
			IntPtr input = this._InputHandle.AddrOfPinnedObject();
			IntPtr output = this._OutputHandle.AddrOfPinnedObject();
			this._Stream.next_in = new IntPtr(input.ToInt64() + this._InputStart);
			this._Stream.avail_in = (uint)this._InputCount;
			this._Stream.next_out = new IntPtr(output.ToInt64() + outputEnd);
			this._Stream.avail_out = (uint)(this._Output.Length - outputEnd);

			int result = Interop.Zlib.deflate(ref this._Stream, flush);

			int consumed = this._InputCount - (int)this._Stream.avail_in;
			this._InputStart += consumed;
			this._InputCount -= consumed;
			if (this._InputCount == 0)
				this._InputStart = 0;
			this._OutputCount += (this._Output.Length - outputEnd) - (int)this._Stream.avail_out;

			// Z_BUF_ERROR only says that no progress was possible this time
			if (result != ZlibConsts.Z_BUF_ERROR)
				CheckResult(result);
			return result;
		}

		private void CheckResult(int result) {
			if (result >= 0)
				return;
			string message = this._Stream.msg != IntPtr.Zero ? Marshal.PtrToStringAnsi(this._Stream.msg) : "zlib error " + result;
			switch (result) {
				case ZlibConsts.Z_DATA_ERROR:
					throw new ZlibDataException(message);
				case ZlibConsts.Z_MEM_ERROR:
					throw new ZlibMemoryException(message);
				case ZlibConsts.Z_VERSION_ERROR:
					throw new ZlibVersionException(message);
				default:
					throw new ZlibStreamException(message);
			}
		}

		private void FreeBuffers() {
			if (this._InputHandle.IsAllocated)
				this._InputHandle.Free();
			if (this._OutputHandle.IsAllocated)
				this._OutputHandle.Free();
		}

		public void Dispose() {
			if (this._Initialized) {
				this._Initialized = false;
				Interop.Zlib.deflateEnd(ref this._Stream);
				FreeBuffers();
			}
		}
	}
}
