using System;
using System.ComponentModel;

namespace LORVITRA.IO.Patcher
{
	/// <summary>
	/// Contains event data for a patch progress event
	/// </summary>
	public class PatchProgressEventArgs : CancelEventArgs
	{
		private long _Current = 0;
		private long _Total = 0;

		/// <summary>
		/// Initializes a new instance of the PatchProgressEventArgs class
		/// </summary>
		/// <param name="current">The current progress index</param>
		/// <param name="total">The total progress index</param>
		public PatchProgressEventArgs(long current, long total)
		{
			// Range rule: 0 <= current <= total; total may be zero only when current is also zero.
			if (current < 0)
				throw new ArgumentOutOfRangeException("current");
			else
			if (total < 0)
				throw new ArgumentOutOfRangeException("total");
			else
			if (current > total)
				throw new ArgumentOutOfRangeException("current");

			_Current = current;
			_Total = total;
		}

		/// <summary>
		/// Gets the current progress index
		/// </summary>
		public long Current
		{
			get{ return _Current; }
		}

		/// <summary>
		/// Gets the total progress index
		/// </summary>
		public long Total
		{
			get{ return _Total; }
		}
	}
}
