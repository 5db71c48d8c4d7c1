using System;
using System.IO;

namespace LORVITRA.IO
{
	/// <summary>
	/// Wraps up another stream and allows it to close/dispose itself
	/// </summary>
	public class DisposableStreamWrapper : Stream, IDisposable
	{
		private Stream _CoreStream = null;

		/// <summary>
		/// Initializes a new instance of the DisposableStreamWrapper class
		/// </summary>
		/// <param name="coreStream"></param>
		public DisposableStreamWrapper(Stream coreStream)
		{
			if (coreStream == null)
				throw new ArgumentNullException("coreStream");
			_CoreStream = coreStream;
		}

		private void CheckNotDisposed()
		{
			if (_CoreStream == null)
				throw new ObjectDisposedException(GetType().Name, "Cannot operate on this object any more, object has been closed/disposed of");
		}

		/// <summary>
		/// Detaches the wrapper from the core stream, leaving the core stream open
		/// </summary>
		public override void Close()
		{
			// Close only drops the reference; the core stream stays open, and every later call
			// throws ObjectDisposedException.
			_CoreStream = null;
		}

		/// <summary>
		/// Flushes the buffer for the stream and causes any buffer data to be written to the underlying device
		/// </summary>
		public override void Flush()
		{
			CheckNotDisposed();
			_CoreStream.Flush();
		}

		/// <summary>
		/// Reads an array of bytes from the core stream
		/// </summary>
		/// <param name="buffer">The output buffer</param>
		/// <param name="offset">The offset into the output buffer</param>
		/// <param name="count">The number of bytes to read</param>
		/// <returns>The number of bytes read from the core stream</returns>
		public override int Read(byte[] buffer, int offset, int count)
		{
			CheckNotDisposed();
			return _CoreStream.Read(buffer, offset, count);
		}

		/// <summary>
		/// Writes an array of bytes to the core stream
		/// </summary>
		/// <param name="buffer">The input buffer</param>
		/// <param name="offset">The offset into the input buffer</param>
		/// <param name="count">The number of bytes to write</param>
		public override void Write(byte[] buffer, int offset, int count)
		{
			CheckNotDisposed();
			_CoreStream.Write(buffer, offset, count);
		}

		/// <summary>
		/// Sets the length of the core stream
		/// </summary>
		/// <param name="value">The new length of the core stream</param>
		public override void SetLength(long value)
		{
			CheckNotDisposed();
			_CoreStream.SetLength(value);
		}

		/// <summary>
		/// Sets the position within the core stream
		/// </summary>
		/// <param name="offset">A byte offset relative to the origin parameter.</param>
		/// <param name="origin">A value of type <see cref="SeekOrigin"/> indicating the reference point used to obtain the new position</param>
		/// <returns>The new position within the core stream</returns>
		public override long Seek(long offset, SeekOrigin origin)
		{
			CheckNotDisposed();
			return _CoreStream.Seek(offset, origin);
		}

		/// <summary>
		/// Gets a value indicating whether the current stream supports reading
		/// </summary>
		public override bool CanRead
		{
			get
			{
				CheckNotDisposed();
				return _CoreStream.CanRead;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the current stream supports seeking
		/// </summary>
		public override bool CanSeek
		{
			get
			{
				CheckNotDisposed();
				return _CoreStream.CanSeek;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the current stream supports writing
		/// </summary>
		public override bool CanWrite
		{
			get
			{
				CheckNotDisposed();
				return _CoreStream.CanWrite;
			}
		}

		/// <summary>
		/// Gets the length in bytes of the stream
		/// </summary>
		public override long Length
		{
			get
			{
				CheckNotDisposed();
				return _CoreStream.Length;
			}
		}

		/// <summary>
		/// Gets or sets the position within the current stream
		/// </summary>
		public override long Position
		{
			get
			{
				CheckNotDisposed();
				return _CoreStream.Position;
			}
			set
			{
				CheckNotDisposed();
				_CoreStream.Position = value;
			}
		}		

		#region IDisposable Members
		/// <summary>
		/// Disposes of the object, detaching it from the underlying core stream
		/// </summary>
		public void Dispose()
		{
			// Calling Dispose more than once only sets the reference to null again.
			Close();
		}
		#endregion
	}
}
