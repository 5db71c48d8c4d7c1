using System;

namespace LORVITRA.IO.Patcher.Simple
{
	/// <summary>
	/// Thrown when a progress handler cancels applying a patch
	/// </summary>
	public class PatchApplicationCancelledException : Exception
	{
		private int _Index;

		/// <summary>
		/// Initializes a new instance of the PatchApplicationCancelledException class
		/// </summary>
		/// <param name="message">The error message</param>
		/// <param name="index">The index of the last operation applied</param>
		public PatchApplicationCancelledException(string message, int index) : base(message)
		{
			_Index = index;
		}

		/// <summary>
		/// Gets the index of the last operation applied
		/// </summary>
		public int Index
		{
			get{ return _Index; }
		}
	}

	/// <summary>
	/// Thrown when a progress handler cancels building a patch
	/// </summary>
	public class PatchGenerationCancelledException : Exception
	{
		private long _OldPosition;
		private long _NewPosition;

		/// <summary>
		/// Initializes a new instance of the PatchGenerationCancelledException class
		/// </summary>
		/// <param name="message">The error message</param>
		/// <param name="oldPosition">How far the old file had been read</param>
		/// <param name="newPosition">How far the new file had been read</param>
		public PatchGenerationCancelledException(string message, long oldPosition, long newPosition) : base(message)
		{
			_OldPosition = oldPosition;
			_NewPosition = newPosition;
		}

		/// <summary>
		/// Gets how far the old file had been read
		/// </summary>
		public long OldPosition
		{
			get{ return _OldPosition; }
		}

		/// <summary>
		/// Gets how far the new file had been read
		/// </summary>
		public long NewPosition
		{
			get{ return _NewPosition; }
		}
	}
}
