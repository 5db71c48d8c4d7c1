using System;
using System.IO;

namespace LORVITRA.IO.Patcher.Simple
{
	/// <summary>
	/// One step of a patch: saved as an opcode and its data, applied to the old file to give the new one
	/// </summary>
	public abstract class PatchOperation
	{
		private int _Amount;

		/// <summary>
		/// Initializes a new instance of the PatchOperation class
		/// </summary>
		/// <param name="amount">The number of bytes the operation covers</param>
		protected PatchOperation(int amount)
		{
			if (amount < 0)
				throw new ArgumentOutOfRangeException("amount");

			_Amount = amount;
		}

		/// <summary>
		/// Gets the number of bytes the operation covers
		/// </summary>
		public int Amount
		{
			get{ return _Amount; }
		}

		/// <summary>
		/// Writes the operation's opcode and data to a patch
		/// </summary>
		/// <param name="newStream">The stream containing the newer file</param>
		/// <param name="writer">The writer of the patch</param>
		public abstract void Save(Stream newStream, BinaryWriter writer);

		/// <summary>
		/// Applies the operation, moving on in the old stream and writing to the output stream
		/// </summary>
		/// <param name="sourceStream">The stream holding the inserted bytes</param>
		/// <param name="oldStream">The old file</param>
		/// <param name="outputStream">The stream to store the patched file in</param>
		public abstract void Apply(Stream sourceStream, Stream oldStream, Stream outputStream);

		/// <summary>
		/// Each operation type has three opcodes from its first one on: the amount follows as a
		/// byte, an unsigned 16-bit or a 32-bit number.
		/// </summary>
		protected static bool IsOpcodeOf(byte opcode, byte firstOpcode)
		{
			return opcode >= firstOpcode && opcode <= firstOpcode + 2;
		}

		/// <summary>
		/// Writes the opcode that fits the amount, then the amount
		/// </summary>
		protected void WriteOpcodeAndAmount(BinaryWriter writer, byte firstOpcode)
		{
			if (writer == null)
				throw new ArgumentNullException("writer");

			if (_Amount <= byte.MaxValue)
			{
				writer.Write(firstOpcode);
				writer.Write((byte) _Amount);
			}
			else if (_Amount <= ushort.MaxValue)
			{
				writer.Write((byte) (firstOpcode + 1));
				writer.Write((ushort) _Amount);
			}
			else
			{
				writer.Write((byte) (firstOpcode + 2));
				writer.Write(_Amount);
			}
		}

		/// <summary>
		/// Reads the amount written after the opcode
		/// </summary>
		protected static int ReadAmount(BinaryReader reader, byte opcode, byte firstOpcode)
		{
			if (reader == null)
				throw new ArgumentNullException("reader");

			switch (opcode - firstOpcode)
			{
				case 0:
					return reader.ReadByte();
				case 1:
					return reader.ReadUInt16();
				case 2:
					return reader.ReadInt32();
				default:
					throw new ArgumentOutOfRangeException("opcode");
			}
		}

		/// <summary>
		/// Copies amount bytes from one stream to another
		/// </summary>
		protected static void CopyBytes(Stream from, Stream to, long amount)
		{
			byte[] buffer = new byte[(int) Math.Min(amount, 65536)];

			while (amount > 0)
			{
				int read = from.Read(buffer, 0, (int) Math.Min(amount, buffer.Length));

				if (read <= 0)
					throw new EndOfStreamException("The stream ended before the patch operation was complete");

				to.Write(buffer, 0, read);
				amount -= read;
			}
		}
	}

	/// <summary>
	/// Bytes of the old file that stay as they are
	/// </summary>
	public class CopyOperation : PatchOperation
	{
		private const byte FirstOpcode = 0x10;

		/// <summary>
		/// Initializes a new instance of the CopyOperation class
		/// </summary>
		/// <param name="amount">The number of bytes to copy from the old file</param>
		public CopyOperation(int amount) : base(amount)
		{
		}

		/// <summary>
		/// Returns true if the opcode stands for a copy operation
		/// </summary>
		public static bool HandlesOpcode(byte opcode)
		{
			return IsOpcodeOf(opcode, FirstOpcode);
		}

		/// <summary>
		/// Reads a copy operation whose opcode has been read
		/// </summary>
		public static CopyOperation FromReader(BinaryReader reader, byte opcode)
		{
			return new CopyOperation(ReadAmount(reader, opcode, FirstOpcode));
		}

		/// <summary>
		/// Writes the opcode and the amount
		/// </summary>
		public override void Save(Stream newStream, BinaryWriter writer)
		{
			WriteOpcodeAndAmount(writer, FirstOpcode);
		}

		/// <summary>
		/// Copies Amount bytes from the old stream to the output stream
		/// </summary>
		public override void Apply(Stream sourceStream, Stream oldStream, Stream outputStream)
		{
			CopyBytes(oldStream, outputStream, Amount);
		}
	}

	/// <summary>
	/// Bytes of the old file that are dropped
	/// </summary>
	public class DeleteOperation : PatchOperation
	{
		private const byte FirstOpcode = 0x20;

		/// <summary>
		/// Initializes a new instance of the DeleteOperation class
		/// </summary>
		/// <param name="amount">The number of bytes to drop from the old file</param>
		public DeleteOperation(int amount) : base(amount)
		{
		}

		/// <summary>
		/// Returns true if the opcode stands for a delete operation
		/// </summary>
		public static bool HandlesOpcode(byte opcode)
		{
			return IsOpcodeOf(opcode, FirstOpcode);
		}

		/// <summary>
		/// Reads a delete operation whose opcode has been read
		/// </summary>
		public static DeleteOperation FromReader(BinaryReader reader, byte opcode)
		{
			return new DeleteOperation(ReadAmount(reader, opcode, FirstOpcode));
		}

		/// <summary>
		/// Writes the opcode and the amount
		/// </summary>
		public override void Save(Stream newStream, BinaryWriter writer)
		{
			WriteOpcodeAndAmount(writer, FirstOpcode);
		}

		/// <summary>
		/// Skips Amount bytes of the old stream
		/// </summary>
		public override void Apply(Stream sourceStream, Stream oldStream, Stream outputStream)
		{
			oldStream.Seek(Amount, SeekOrigin.Current);
		}
	}

	/// <summary>
	/// New bytes, which start at Position in their source: the new file for a patch that was built,
	/// the patch stream itself for one that was loaded
	/// </summary>
	public class InsertOperation : PatchOperation
	{
		private const byte FirstOpcode = 0x30;
		private long _Position;

		/// <summary>
		/// Initializes a new instance of the InsertOperation class
		/// </summary>
		/// <param name="amount">The number of new bytes</param>
		/// <param name="position">The position of the new bytes in their source</param>
		public InsertOperation(int amount, long position) : base(amount)
		{
			if (position < 0)
				throw new ArgumentOutOfRangeException("position");

			_Position = position;
		}

		/// <summary>
		/// Gets the position of the new bytes in their source
		/// </summary>
		public long Position
		{
			get{ return _Position; }
		}

		/// <summary>
		/// Returns true if the opcode stands for an insert operation
		/// </summary>
		public static bool HandlesOpcode(byte opcode)
		{
			return IsOpcodeOf(opcode, FirstOpcode);
		}

		/// <summary>
		/// Reads an insert operation whose opcode has been read: its bytes follow in the patch
		/// stream, so their offset there is kept as Position and they are skipped
		/// </summary>
		public static InsertOperation FromReader(BinaryReader reader, byte opcode)
		{
			int amount = ReadAmount(reader, opcode, FirstOpcode);
			long position = reader.BaseStream.Position;
			reader.BaseStream.Seek(amount, SeekOrigin.Current);

			return new InsertOperation(amount, position);
		}

		/// <summary>
		/// Writes the opcode, the amount and the new bytes, read from the new file at Position
		/// </summary>
		public override void Save(Stream newStream, BinaryWriter writer)
		{
			if (newStream == null)
				throw new ArgumentNullException("newStream");

			WriteOpcodeAndAmount(writer, FirstOpcode);
			writer.Flush();
			newStream.Position = _Position;
			CopyBytes(newStream, writer.BaseStream, Amount);
		}

		/// <summary>
		/// Copies Amount bytes from the source stream at Position to the output stream
		/// </summary>
		public override void Apply(Stream sourceStream, Stream oldStream, Stream outputStream)
		{
			sourceStream.Position = _Position;
			CopyBytes(sourceStream, outputStream, Amount);
		}
	}
}
