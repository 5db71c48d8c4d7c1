using System;
using System.IO;
using System.Collections;

using LORVITRA.IO;

namespace LORVITRA.IO.Patcher.Simple
{
	/// <summary>
	/// Contains a collection of patch operations
	/// </summary>
	public class PatchOperationCollection : CollectionBase
	{
		/// <summary>
		/// Initializes a new instance of the PatchOperationCollection class
		/// </summary>
		public PatchOperationCollection()
		{
		}

		/// <summary>
		/// Gets or sets a patch operation at a specific index
		/// </summary>
		/// <param name="index">The zero-based index of the patch operation</param>
		/// <returns>The patch operation</returns>
		public PatchOperation this[int index]
		{
			get{ return (PatchOperation) List[index]; }
			set{ List[index] = value; }
		}

		/// <summary>
		/// Adds a new operation to the end of the collection
		/// </summary>
		/// <param name="operation">The operation to add</param>
		/// <returns>The index that the operation was added as</returns>
		public int Add(PatchOperation operation)
		{
			return List.Add(operation);
		}

		/// <summary>
		/// Determines whether the specified operation is a member of the collection
		/// </summary>
		/// <param name="operation">The operation to look for</param>
		/// <returns>True if found, else false</returns>
		public bool Contains(PatchOperation operation)
		{
			return List.Contains(operation);
		}

		/// <summary>
		/// Determines the index of a specific operation in the collection
		/// </summary>
		/// <param name="operation">The operation to return the position of</param>
		/// <returns>Position if found, else -1</returns>
		public int IndexOf(PatchOperation operation)
		{
			return List.IndexOf(operation);
		}

		/// <summary>
		/// Inserts an operation into the collection at a specific position, moving all subsequent operations up one position
		/// </summary>
		/// <param name="index">The position to insert the operation at</param>
		/// <param name="operation">The operation to insert</param>
		public void Insert(int index, PatchOperation operation)
		{
			List.Insert(index, operation);
		}

		/// <summary>
		/// Removes the first occurrence of a specific operation from the collection, moving all subsequent operations down one position
		/// </summary>
		/// <param name="operation">The operation to remove</param>
		public void Remove(PatchOperation operation)
		{
			List.Remove(operation);
		}

		/// <summary>
		/// Optimizes the collection, removing multiple sequential <see cref="InsertOperation"/>, <see cref="CopyOperation"/> and <see cref="DeleteOperation"/> instances into one
		/// </summary>
		public void Optimize()
		{
			// Merging only ever joins neighbours of the same type, so the order of inserts,
			// deletes and copies is kept and the patch still applies the same way.
			int index = 0;

			if (List.Count > 0)
			{
				// We do length - 1 since we always look at the item and the one that comes after it
				// Hence, reaching the end of the array early enough
				PatchOperation current = (PatchOperation) List[index];

				// Only index advances on a mismatch; after a merge the same slot is compared again
				// with its new neighbour, so a run of three or more collapses into one.
				while (index < List.Count - 1)
				{
					PatchOperation previous = current;
					current = (PatchOperation) List[index + 1];

					// If we have two sequential operations of the same type, merge them and start again
					if ((previous is InsertOperation) && (current is InsertOperation))
					{
						// The merged insert keeps the first operation's position and adds the
						// amounts, e.g. 10 bytes at 100 plus 5 bytes gives 15 bytes at 100.
						List[index] = new InsertOperation(((InsertOperation) previous).Amount + ((InsertOperation) current).Amount, ((InsertOperation) previous).Position);
						List.RemoveAt(index + 1);
						current = (PatchOperation) List[index];
					}
					else if ((previous is DeleteOperation) && (current is DeleteOperation))
					{
						List[index] = new DeleteOperation(((DeleteOperation) previous).Amount + ((DeleteOperation) current).Amount);
						List.RemoveAt(index + 1);
						current = (PatchOperation) List[index];
					}
					else if ((previous is CopyOperation) && (current is CopyOperation))
					{
						List[index] = new CopyOperation(((CopyOperation) previous).Amount + ((CopyOperation) current).Amount);
						List.RemoveAt(index + 1);
						current = (PatchOperation) List[index];
					}
					else
					{
						index++;
					}
				}
			}
		}

		/// <summary>
		/// Saves the patch operations to a stream
		/// </summary>
		/// <param name="newStream">The stream containing the newer file</param>
		/// <param name="outputStream">The stream to save the patch to</param>
		public void Save(Stream newStream, Stream outputStream)
		{
			if (newStream == null)
				throw new ArgumentNullException("newStream");
			if (outputStream == null)
				throw new ArgumentNullException("outputStream");

			// The wrapper lets the writer be disposed without closing the caller's output stream.
			using (BinaryWriter writer = new BinaryWriter(new DisposableStreamWrapper(outputStream)))
			{
				writer.Write(GetSignature());

				// The count is written in a variable length form: counts up to 252 take one byte,
				// and the lead bytes 0xFD, 0xFE and 0xFF mark longer forms that follow.
				if (Count <= 252)
					writer.Write((byte) Count);
				else if (Count <= 508)
				{
					writer.Write((byte) 0xFD);
					// Counts 253 to 508 are stored as count minus 253 in one byte, e.g. 300 is
					// written as 0xFD then 47.
					writer.Write((byte) (Count - 253));
				}
				else if (Count <= 66044)
				{
					writer.Write((byte) 0xFE);
					// Counts 509 to 66044 are stored as count minus 509 in two bytes, e.g. 1000 is
					// written as 0xFE then 491.
					writer.Write((ushort) (Count - 254 - 255));
				}
				else
				{
					writer.Write((byte) 0xFF);
					writer.Write((uint) Count);
				}

				// Each operation writes its own opcode and data, and may take bytes from
				// newStream, so newStream has to be positioned where the first insert expects it.
				foreach (PatchOperation operation in List)
					operation.Save(newStream, writer);
			}
		}

		/// <summary>
		/// Loads a collection from a stream
		/// </summary>
		/// <param name="stream">The stream containing the collection</param>
		/// <returns>A <see cref="PatchOperationCollection"/> instance with its operations loaded from the stream</returns>
		public static PatchOperationCollection FromStream(Stream stream)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");

			// The wrapper keeps the caller's stream open once the reader is disposed.
			using (BinaryReader reader = new BinaryReader(new DisposableStreamWrapper(stream)))
			{
				byte[] signature = GetSignature();
				byte[] signatureBytes = new byte[signature.Length];

				// The signature is read straight from the stream rather than through the reader,
				// and a short read is treated as a bad stream.
				int amount = stream.Read(signatureBytes, 0, signatureBytes.Length);

				if (amount < signature.Length)
					throw new InvalidOperationException("Stream does not contain a valid PatchOperationCollection object");

				for (int index = 0; index < signature.Length; index++)
					if (signatureBytes[index] != signature[index])
						throw new InvalidOperationException("Stream does not contain a valid PatchOperationCollection object");

				byte numberOfOperations = reader.ReadByte();
				int actualNumberOfOperations = 0;

				// This undoes the count encoding in Save, so the offsets 253 and 509 have to match
				// on both sides.
				if (numberOfOperations <= 252)
					actualNumberOfOperations = numberOfOperations;
				else if (numberOfOperations == 253)
					actualNumberOfOperations = reader.ReadByte() + 253;
				else if (numberOfOperations == 254)
					actualNumberOfOperations = reader.ReadUInt16() + 255 + 254;
				else
					actualNumberOfOperations = reader.ReadInt32();

				PatchOperationCollection operations = new PatchOperationCollection();

				for (uint index = 0; index < actualNumberOfOperations; index++)
				{
					// Each opcode is offered to every operation type in turn, and an opcode that
					// none of them handles rejects the whole stream.
					byte operationType = reader.ReadByte();

					if (CopyOperation.HandlesOpcode(operationType))
						operations.Add(CopyOperation.FromReader(reader, operationType));
					else if (DeleteOperation.HandlesOpcode(operationType))
						operations.Add(DeleteOperation.FromReader(reader, operationType));
					else if (InsertOperation.HandlesOpcode(operationType))
						operations.Add(InsertOperation.FromReader(reader, operationType));
					else
						throw new InvalidOperationException("Stream does not contain a valid PatchOperationCollection object");
				}

				return operations;
			}
		}

		private static byte[] GetSignature()
		{
			return new byte[] { (byte) 'L', (byte) 'P', (byte) 'O', (byte) 'C', (byte) '1' };
		}
	}
}
