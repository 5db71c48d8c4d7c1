using System;
using System.IO;
using System.Diagnostics;

using LORVITRA.IO;

namespace LORVITRA.IO.Patcher.Simple
{
	/// <summary>
	/// Implements a straight forward patch mechanism supporting block based partial patching
	/// </summary>
	public class SimplePatch
	{
		private PatchOperationCollection _Operations;
		/// <summary>
		/// Both defaults pass the checks in Build: the lookahead must be at least 256 and the block
		/// size from 1 up to the lookahead.
		/// </summary>
		private const int DefaultLookaheadSize = 32768;
		private const int DefaultBlockSize = 5;

		/// <summary>
		/// Delegate type for patch progress event handlers
		/// </summary>
		public delegate void PatchProgressEvent(PatchProgressEventArgs e);

		/// <summary>
		/// Do not expose the constructor publicly
		/// </summary>
		/// <param name="operations"></param>
		protected SimplePatch(PatchOperationCollection operations)
		{
			if (operations == null)
				throw new ArgumentNullException("operations");

			_Operations = operations;
		}

		/// <summary>
		/// Builds a new patch
		/// </summary>
		/// <param name="oldStream">The stream containing the old file</param>
		/// <param name="newStream">The stream containing the new file</param>
		/// <param name="lookaheadSize">The size of the lookahead buffer</param>
		/// <param name="blockSize">The size of the matching blocks</param>
		/// <param name="progressEvent">The progress event handler</param>
		/// <returns>A new <see cref="SimplePatch"/> instance</returns>
		public static SimplePatch Build(Stream oldStream, Stream newStream, int lookaheadSize, int blockSize, PatchProgressEvent progressEvent)
		{
			if (lookaheadSize < 256)
				throw new ArgumentOutOfRangeException("lookaheadSize");
			if (blockSize < 1 || blockSize > lookaheadSize)
				throw new ArgumentOutOfRangeException("blockSize");
			if (oldStream == null)
				throw new ArgumentNullException("oldStream");
			if (newStream == null)
				throw new ArgumentNullException("newStream");
			// The builder reads both streams in step, so a single shared stream would break the
			// position of each.
			if (oldStream == newStream)
				throw new InvalidOperationException("Both oldStream and newStream cannot refer to the same stream object");

			return new SimplePatch(InternalBuild(oldStream, newStream, lookaheadSize, blockSize, progressEvent));
		}

		/// <summary>
		/// Builds a new patch
		/// </summary>
		/// <param name="oldStream">The stream containing the old file</param>
		/// <param name="newStream">The stream containing the new file</param>
		/// <param name="lookaheadSize">The size of the lookahead buffer</param>
		/// <param name="blockSize">The size of the matching blocks</param>
		/// <returns>A new <see cref="SimplePatch"/> instance</returns>
		public static SimplePatch Build(Stream oldStream, Stream newStream, int lookaheadSize, int blockSize)
		{
			return Build(oldStream, newStream, lookaheadSize, blockSize, null);
		}

		/// <summary>
		/// Builds a new patch
		/// </summary>
		/// <param name="oldStream">The stream containing the old file</param>
		/// <param name="newStream">The stream containing the new file</param>
		/// <param name="lookaheadSize">The size of the lookahead buffer</param>
		/// <returns>A new <see cref="SimplePatch"/> instance</returns>
		public static SimplePatch Build(Stream oldStream, Stream newStream, int lookaheadSize)
		{
			return Build(oldStream, newStream, lookaheadSize, DefaultBlockSize, null);
		}

		/// <summary>
		/// Builds a new patch
		/// </summary>
		/// <param name="oldStream">The stream containing the old file</param>
		/// <param name="newStream">The stream containing the new file</param>
		/// <param name="lookaheadSize">The size of the lookahead buffer</param>
		/// <param name="progressEvent">The progress event handler</param>
		/// <returns>A new <see cref="SimplePatch"/> instance</returns>
		public static SimplePatch Build(Stream oldStream, Stream newStream, int lookaheadSize, PatchProgressEvent progressEvent)
		{
			return Build(oldStream, newStream, lookaheadSize, DefaultBlockSize, progressEvent);
		}

		/// <summary>
		/// Builds a new patch
		/// </summary>
		/// <param name="oldStream">The stream containing the old file</param>
		/// <param name="newStream">The stream containing the new file</param>
		/// <returns>A new <see cref="SimplePatch"/> instance</returns>
		public static SimplePatch Build(Stream oldStream, Stream newStream)
		{
			return Build(oldStream, newStream, DefaultLookaheadSize, DefaultBlockSize, null);
		}

		/// <summary>
		/// Builds a new patch
		/// </summary>
		/// <param name="oldStream">The stream containing the old file</param>
		/// <param name="newStream">The stream containing the new file</param>
		/// <param name="progressEvent">The progress event handler</param>
		/// <returns>A new <see cref="SimplePatch"/> instance</returns>
		public static SimplePatch Build(Stream oldStream, Stream newStream, PatchProgressEvent progressEvent)
		{
			return Build(oldStream, newStream, DefaultLookaheadSize, DefaultBlockSize, progressEvent);
		}


		/// <summary>
		/// Loads the patch from a stream
		/// </summary>
		/// <param name="stream">The stream containing the patch</param>
		/// <returns>A <see cref="SimplePatch"/> instance with the patch loaded from the stream</returns>
		public static SimplePatch FromStream(Stream stream)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");

			byte[] signature = GetSignature();
			byte[] signatureBytes = new byte[signature.Length];

			int amount = stream.Read(signatureBytes, 0, signatureBytes.Length);

			if (amount < signature.Length)
				throw new InvalidOperationException("Stream does not contain a valid SimplePatch object");

			for (int index = 0; index < signature.Length; index++)
				if (signatureBytes[index] != signature[index])
					throw new InvalidOperationException("Stream does not contain a valid SimplePatch object");

			// Reading continues from the stream's current position, just after the outer
			// signature, where the collection's own signature comes next.
			return new SimplePatch(PatchOperationCollection.FromStream(stream));
		}

		/// <summary>
		/// Gets the operation collection for the patch
		/// </summary>
		public PatchOperationCollection Operations
		{
			get{ return _Operations; }
		}

		/// <summary>
		/// Saves the patch to a stream
		/// </summary>
		/// <param name="newStream">The stream containing the new file</param>
		/// <param name="outputStream">The stream to save the patch to</param>
		public void Save(Stream newStream, Stream outputStream)
		{
			if (newStream == null)
				throw new ArgumentNullException("newStream");
			if (outputStream == null)
				throw new ArgumentNullException("outputStream");

			byte[] signature = GetSignature();

			// The outer signature is written first, so FromStream has to check it before passing
			// the stream on to PatchOperationCollection.FromStream.
			outputStream.Write(signature, 0, signature.Length);
			// Insert operations read their bytes from newStream while saving, so it is rewound to
			// the start first.
			newStream.Position = 0;
			_Operations.Save(newStream, outputStream);
		}


		#region PatchApply methods
		/// <summary>
		/// Applies the patch to a pair of source and old input streams and stores the new file in an output stream
		/// </summary>
		/// <param name="sourceStream">The new source file</param>
		/// <param name="oldStream">The old destination file</param>
		/// <param name="outputStream">The stream to store the patched file in</param>
		/// <param name="progressEvent">The progress event handler</param>
		public void Apply(Stream sourceStream, Stream oldStream, Stream outputStream, PatchProgressEvent progressEvent)
		{
			if (sourceStream == null)
				throw new ArgumentNullException("sourceStream");
			if (oldStream == null)
				throw new ArgumentNullException("oldStream");
			if (outputStream == null)
				throw new ArgumentNullException("outputStream");

			// Operations are applied in order, each one moving on from where the last left the
			// streams.
			for (int index = 0; index < _Operations.Count; index++)
			{
				_Operations[index].Apply(sourceStream, oldStream, outputStream);

				if (progressEvent != null)
				{
					PatchProgressEventArgs e = new PatchProgressEventArgs(index + 1, _Operations.Count);
					progressEvent(e);

					if (e.Cancel)
						throw new PatchApplicationCancelledException("Patch appliance was cancelled", index);
				}
			}
		}

		/// <summary>
		/// Applies the patch to a pair of source and old input streams and stores the new file in an output steam
		/// </summary>
		/// <param name="sourceStream">The new source file</param>
		/// <param name="oldStream">The old destination file</param>
		/// <param name="outputStream">The stream to store the patched file in</param>
		public void Apply(Stream sourceStream, Stream oldStream, Stream outputStream)
		{
			if (sourceStream == null)
				throw new ArgumentNullException("sourceStream");
			if (oldStream == null)
				throw new ArgumentNullException("oldStream");
			if (outputStream == null)
				throw new ArgumentNullException("outputStream");

			Apply(sourceStream, oldStream, outputStream, null);
		}
		#endregion

		#region PatchBuild methods
		/// <summary>
		/// Holds a sliding window of at most bufferSize bytes from a stream; index 0 of the buffer
		/// is always the byte at Position.
		/// </summary>
		private class StreamBuffer
		{
			private Stream _Stream;
			private byte[] _Buffer;
			private int _InBuffer;

			private long _Position = 0;

			public StreamBuffer(Stream stream, int bufferSize)
			{
				Debug.Assert(!(stream == null));
				Debug.Assert(bufferSize >= 256);

				_Stream = stream;
				_Buffer = new byte[bufferSize];
				_InBuffer = 0;

				FillBuffer();
			}

			public void FillBuffer()
			{
				// The buffer is topped up only when it has room; a read returning 0 at the end of
				// the stream leaves _InBuffer unchanged.
				if (_InBuffer < _Buffer.Length)
				{
					int read = _Buffer.Length - _InBuffer;
					int amount = _Stream.Read(_Buffer, _InBuffer, read);
					_InBuffer += amount;
				}
			}

			public bool More
			{
				// The window is empty only once the stream is used up and every buffered byte has
				// been skipped.
				get{ return _InBuffer > 0; }
			}

			/// <summary>
			/// Counts the common prefix of the two windows, up to the shorter of the two, e.g.
			/// "abcx" and "abcy" give 3.
			/// </summary>
			public int GetEqualSize(StreamBuffer buffer)
			{
				int amount = 0;

				for (int index = 0, length = Math.Min(Available, buffer.Available); index < length; index++, amount++)
					if (_Buffer[index] != buffer._Buffer[index])
						break;

				return amount;
			}

			public long Position
			{
				get{ return _Position; }
			}

			public void Skip(int amount)
			{
				Debug.Assert(amount >= 0 && !(amount > _InBuffer));

				if (amount > 0)
				{
					_Position += amount;

					// The remaining bytes are moved down to index 0 so the next window starts at
					// the new Position, and then the free tail is refilled.
					if (amount < _InBuffer)
						Array.Copy(_Buffer, amount, _Buffer, 0, _InBuffer - amount);

					_InBuffer -= amount;

					FillBuffer();
				}
			}

			public int Available
			{
				get{ return _InBuffer; }
			}

			/// <summary>
			/// Looks for the nearest pair of offsets where blockSize bytes match in both windows,
			/// returning the distance skipped in each.
			/// </summary>
			public bool Resynchronize(StreamBuffer newBuffer, int blockSize, out int oldPoint, out int newPoint)
			{
				Debug.Assert(!(newBuffer == null));
				Debug.Assert((blockSize >= 1));

				oldPoint = 0;
				newPoint = 0;

				if (blockSize > Available || blockSize > newBuffer.Available)
					return false;

				int offset = 8;
				bool found;
				int index;

				if (newBuffer.Available < blockSize || Available < blockSize)
					return false;
				
				while (true)
				{
					// Each start offset is kept so that offset plus blockSize stays inside the
					// filled window; the last start is Available - blockSize.
					int oldLength = Math.Min(offset, Available - blockSize + 1);
					int newLength = Math.Min(offset, newBuffer.Available - blockSize + 1);

					for (int o = 0; o < oldLength; o++)
					{
						for (int n = 0; n < newLength; n++)
						{
							if (_Buffer[o] == newBuffer._Buffer[n])
							{
								found = true;
								index = 1;

								while (found && index < blockSize)
								{
									if (_Buffer[o + index] != newBuffer._Buffer[n + index])
										found = false;
									else
										index++;
								}

								if (found)
								{
									oldPoint = o;
									newPoint = n;

									return true;
								}
							}
						}
					}

					// It stops only once the search area covers both windows; an area smaller than
					// a window keeps the loop going.
					if (offset >= Available && offset >= newBuffer.Available)
						return false;

					// The search area grows 8, 24, 72 and so on, so near matches are found cheaply
					// before the whole window is scanned.
					offset *= 3;
				}
			}
		}

		/// <summary>
		/// Builds a new patch list comparing a new file to an old file
		/// </summary>
		/// <param name="oldStream">The stream containing the old file</param>
		/// <param name="newStream">The stream containing the new file</param>
		/// <param name="lookaheadSize">The size of the lookahead buffer</param>
		/// <param name="blockSize">The size of the matching blocks</param>
		/// <param name="progressEvent">The progress event handler</param>
		/// <returns>A new <see cref="PatchOperationCollection"/> instance</returns>
		private static PatchOperationCollection InternalBuild(Stream oldStream, Stream newStream, int lookaheadSize, int blockSize, PatchProgressEvent progressEvent)
		{
			if (lookaheadSize < 256)
				throw new ArgumentOutOfRangeException("lookaheadSize");
			if (blockSize < 1 || blockSize > lookaheadSize)
				throw new ArgumentOutOfRangeException("blockSize");
			if (oldStream == null)
				throw new ArgumentNullException("oldStream");
			if (newStream == null)
				throw new ArgumentNullException("newStream");
			if (oldStream == newStream)
				throw new InvalidOperationException("Both oldStream and newStream cannot refer to the same stream object");

			// Both streams are rewound, so the patch always describes the whole of each file,
			// whatever the caller's positions were.
			oldStream.Position = 0;
			newStream.Position = 0;

			StreamBuffer oldBuffer = new StreamBuffer(oldStream, lookaheadSize);
			StreamBuffer newBuffer = new StreamBuffer(newStream, lookaheadSize);

			PatchOperationCollection operations = new PatchOperationCollection();

			// Progress is counted in bytes consumed from both streams together, so it reaches
			// total once both are used up.
			long total = oldStream.Length + newStream.Length;

			while (oldBuffer.More || newBuffer.More)
			{
				// If one of the buffers still has data, while the other do not, we can safely issue a single delete
				// or insert
				// Since the left buffer is allways the left over one, we must continue to delete/insert until it is empty
				if (oldBuffer.More != newBuffer.More)
				{
					if (oldBuffer.More)
					{
						operations.Add(new DeleteOperation(oldBuffer.Available));
						oldBuffer.Skip(oldBuffer.Available);
					}
					else
					{
						// The insert records the byte offset in the new file, which Save later
						// uses to copy the inserted bytes.
						operations.Add(new InsertOperation(newBuffer.Available, newBuffer.Position));
						newBuffer.Skip(newBuffer.Available);
					}
				}
				else
				{
					// Fetch the amount of equal bytes from the two streams
					int equalSize = oldBuffer.GetEqualSize(newBuffer);

					if (equalSize > 0)
					{
						// If we have a matching block at the stream pointers
						// Skip the equal bytes
						operations.Add(new CopyOperation(equalSize));

						oldBuffer.Skip(equalSize);
						newBuffer.Skip(equalSize);
					}
					else
					{
						int oldPoint, newPoint;

						// Otherwise, try to find the nearest resynchronization points
						if (oldBuffer.Resynchronize(newBuffer, blockSize, out oldPoint, out newPoint))
						{
							// If we have a both synchronization points
							if (oldPoint > 0 && newPoint > 0)
							{
								// Delete and insert the differences
								operations.Add(new DeleteOperation(oldPoint));
								operations.Add(new InsertOperation(newPoint, newBuffer.Position));

								oldBuffer.Skip(oldPoint);
								newBuffer.Skip(newPoint);
							}
							else
							{
								// Okay, we have no distance between one of the positions
								// Meaning that the two files contains mismatches (ie. the block is appended, inserted, or deleted)

								Debug.Assert(oldPoint > 0 || newPoint > 0, "Internal error; both oldPoint and newPoint should not be 0 at this point");

								// Resynchronize is only reached when the first bytes differ, and a
								// match at offset 0 on both sides would mean the first bytes were
								// equal, so one of the two offsets is nonzero here.
								if (oldPoint > 0)
								{
									// If the old position is greater than 0, a sort of append/delete is necessary
									operations.Add(new DeleteOperation(oldPoint));

									oldBuffer.Skip(oldPoint);
								}
								else
								{
									// Otherwise, we just append the remaining new position block (that was inserted)
									operations.Add(new InsertOperation(newPoint, newBuffer.Position));

									newBuffer.Skip(newPoint);
								}
							}
						}
						else
						{
							// Failed to re-establish a matching point, this time we have to consume one of the datasources
							// In this case we handle it by removing the old data source, and adding the new data
							operations.Add(new DeleteOperation(oldBuffer.Available));
							operations.Add(new InsertOperation(newBuffer.Available, newBuffer.Position));

							oldBuffer.Skip(oldBuffer.Available);
							newBuffer.Skip(newBuffer.Available);
						}
					}
				}

				if (progressEvent != null)
				{
					// Cancelling is only checked between steps, so a cancelled build leaves
					// nothing half built; the exception reports how far each stream got.
					PatchProgressEventArgs e = new PatchProgressEventArgs(oldBuffer.Position + newBuffer.Position, total);
					progressEvent(e);

					if (e.Cancel)
						throw new PatchGenerationCancelledException("Patch generation was cancelled", oldBuffer.Position, newBuffer.Position);
				}
			}

			// Steps within one window often produce adjacent operations of the same kind, which
			// are merged here.
			operations.Optimize();

			return operations;
		}

		private static byte[] GetSignature()
		{
			// This signature differs from the collection's own, so a saved patch begins with two
			// signatures in a row.
			return new byte[] { (byte) 'L', (byte) 'S', (byte) 'P', (byte) 'T', (byte) 'C', (byte) '1' };
		}
		#endregion
	}
}
