using System;

namespace LORVITRA.Threading {
	/// <summary>
	///   Base class of the exceptions thrown by <see cref="SynchronizedQueue"/>.
	/// </summary>
	public class SynchronizedQueueException: Exception {
		public SynchronizedQueueException( string message ) : base( message ) {}
		public SynchronizedQueueException( string message, Exception innerException ) : base( message, innerException ) {}
	}

	/// <summary>
	///   The queue stayed empty until the wait timed out or was interrupted.
	/// </summary>
	public class SynchronizedQueueEmptyException: SynchronizedQueueException {
		public SynchronizedQueueEmptyException( string message ) : base( message ) {}
		public SynchronizedQueueEmptyException( string message, Exception innerException ) : base( message, innerException ) {}
	}

	/// <summary>
	///   The queue stayed full until the wait timed out or was interrupted.
	/// </summary>
	public class SynchronizedQueueFullException: SynchronizedQueueException {
		public SynchronizedQueueFullException( string message ) : base( message ) {}
		public SynchronizedQueueFullException( string message, Exception innerException ) : base( message, innerException ) {}
	}

	/// <summary>
	///   The queue has been aborted.
	/// </summary>
	public class SynchronizedQueueAbortedException: SynchronizedQueueException {
		public SynchronizedQueueAbortedException( string message ) : base( message ) {}
		public SynchronizedQueueAbortedException( string message, Exception innerException ) : base( message, innerException ) {}
	}
}
