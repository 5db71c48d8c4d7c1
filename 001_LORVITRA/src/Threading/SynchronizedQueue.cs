using System;
using System.Collections;
using System.Threading;



namespace LORVITRA.Threading {
	/// <summary>
	///   A Queue with events indicating if the queue is empty or full.
	///   This class can be used to implement threadsafe queues.
	/// </summary>
	public class SynchronizedQueue: IDisposable {


		/// <summary>
		///   Creates a new synchronized queue with the specified maximum queue size
		/// </summary>
		///
		/// <param name="queueSize">
		///   Maximum queue size. This parameter must be 1 or higher.
		/// </param>
		///
		public SynchronizedQueue( int queueSize ) {
			// Size 0 would leave no room for any item, so it is refused.
			if( queueSize < 1 )
				throw new ArgumentOutOfRangeException(
					"queueSize", queueSize,
					"Queue size must be 1 or higher"
				);
			_QueueSize = queueSize;
		}


		/// <summary>
		///   Creates a new queue with a queue size of one (1). 
		/// </summary>
		///
		/// <seealso cref="SynchronizedQueue(int)"/>
		///
		public SynchronizedQueue()
			: this(1) {
		}


		/// <summary>
		///   Destructor
		/// </summary>
		///
		~SynchronizedQueue() {
			Dispose( false );
		}


		/// <summary>
		///   Updates the Full and Empty events based on the number of elements currently in the queue.
		/// </summary>
		///
		void UpdateEvents() {

			// If aborted, we should always signal both events; this
			// will unblock the consumers
			if ( _Aborted ) {
				// While aborted, both events stay signalled after every update, so no later wait
				// on them blocks.
				_FullEvent.Set();
				_EmptyEvent.Set();
				return;
			}

			// Update the full event. Look at the queue size if we have one
			if ( _QueueSize != 0 ) {
				// A full queue resets the room event so producers block. For example, with size 2
				// and 2 items, producers wait.
				if ( _Queue.Count >= _QueueSize )
					_FullEvent.Reset();
				else
					_FullEvent.Set();
			}
			// ..else just set it always
			else
				_FullEvent.Set();

			// Update the empty event depending on the queueu size
			if ( _Queue.Count == 0 )
				_EmptyEvent.Reset();
			else
				_EmptyEvent.Set();
		}


		/// <summary>
		///   Used internally to dequeue an element from the queue
		/// </summary>
		/// <param name="millisecondsTimeout">
		///   Maximum number of milliseconds to wait for an element to become available
		/// </param>
		/// <returns>
		///   The element removed from the queue
		/// </returns>
		/// <exception cref="SynchronizedQueueEmptyException">
		///   The queue is empty, and we timed out while waiting for an element
		/// </exception>
		/// <exception cref="SynchronizedQueueAbortedException">
		///   The queue has been aborted, probably due to shutdown in some thread
		/// </exception>
		///
		object InternalDequeue( int millisecondsTimeout ) {

			CheckNotAborted();

			// We need to repeat this until we actually get an object OR we time out
			while ( true ) {

				// Wait for the empty event
				try {
					bool signaled;
					if ( millisecondsTimeout == Timeout.Infinite )
						signaled = _EmptyEvent.WaitOne();
					else
						signaled = _EmptyEvent.WaitOne( millisecondsTimeout, true );
					// A false result means the timeout elapsed with nothing to take. A timeout of
					// zero makes this a single non-blocking check.
					if ( !signaled )
						throw new SynchronizedQueueEmptyException( "Synchronized queue is empty in call to InternalDequeue" );

					// If we were signalled after an Abort we want to bail out here
					CheckNotAborted();

				// The thread was interrupted while waiting
				} catch ( ThreadInterruptedException exc ) {
					// An interrupt during the wait is reported the same way as a timeout, with the
					// interrupt kept as the inner exception.
					throw new SynchronizedQueueEmptyException( "Synchronized queue is empty in call to InternalDequeue", exc );
				}

				// Get lock to '_Queue'
				lock ( this ) {

					// Verify that there is still data in the queue;
					// we might have been signalled by a previous call.
					// It is taken under this same lock, so a Clear can't empty the queue in between.
					if ( _Queue.Count > 0 ) {
						try {
							return _Queue.Dequeue();

						// Update events
						} finally {
							// The wait consumed the event's signal, so it must be re-set here if items
							// remain. Otherwise other consumers would block despite a non-empty queue.
							// This also frees room for producers.
							UpdateEvents();
						}
					}

					// Hmm.. some other thread must have emptied the
					// queue after the EmptyEvent was reset by us, but
					// before we could dequeue the object.
					//
					// So let's just update the events and try again..
					UpdateEvents();
				}
			}
		}


		/// <summary>
		///   Used internally to add an element to the queue
		/// </summary>
		/// <param name="obj">
		///   The object to add to the queue
		/// </param>
		/// <param name="millisecondsTimeout">
		///   Maximum number of milliseconds to wait for free room to add the new object
		/// </param>
		/// <exception cref="SynchronizedQueueFullException">
		///   The queue is full, and we timed out while waiting for free room to add the object
		/// </exception>
		/// <exception cref="SynchronizedQueueAbortedException">
		///   The queue has been aborted, probably due to shutdown in some thread
		/// </exception>
		///
		void InternalEnqueue( object obj, int millisecondsTimeout ) {

			CheckNotAborted();

			// Wait for free room in the queue, or the timeout to elapse
			try {
				bool signaled;
				if ( millisecondsTimeout == Timeout.Infinite )
					signaled = _FullEvent.WaitOne();
				else
					signaled = _FullEvent.WaitOne( millisecondsTimeout, true );
				if ( !signaled )
					throw new SynchronizedQueueFullException( "Synchronized queue is full in call to InternalEnqueue" );

				// If we were signalled after an Abort we want to bail out here
				CheckNotAborted();

			// The thread was interrupted while waiting
			} catch ( ThreadInterruptedException exc ) {
				throw new SynchronizedQueueFullException( "Synchronized queue is full in call to InternalEnqueue", exc );
			}

			lock ( this ) {
				_Queue.Enqueue( obj );
				// Re-arms the room event only if space remains, and signals waiting consumers.
				UpdateEvents();
			}
		}


		/// <summary>
		///   Checks the _Aborted flag and throws an exception if it is set.
		/// </summary>
		///
		void CheckNotAborted() {
			if ( _Aborted ) {
				// A woken thread consumed the event's signal; setting it again wakes the next one
				UpdateEvents();
				throw new SynchronizedQueueAbortedException( "Synchronized queue is aborted" );
			}
		}


		/// <summary>
		///   Aborts this queue, causing any and all blocking tasks to throw an exception.
		/// </summary>
		/// <remarks>
		///   This operation is typically used in shutdown scenarios, to release all blocked
		///   worker thread. Future tasks attempting to do a blocking call to this queue will
		///   also throw an exception.
		/// </remarks>
		/// <exception cref="SynchronizedQueueAbortedException">
		///   A thread blocking on this queue will be released with a 
		///   SynchronizedQueueAbortedException  
		///   </exception>
		///
		public void Abort() {
			// The flag is set before the events so any thread they wake sees it in CheckNotAborted,
			// sets the event again for the next waiter and throws instead of touching the queue.
			_Aborted = true;
			_FullEvent.Set();
			_EmptyEvent.Set();
		}


		/// <summary>
		///   Clears the queue and optionally also disposes the elements in it.
		/// </summary>
		/// <param name="disposeObjects">
		///   If true, also disposes the elements in the queue.
		/// </param>
		/// 
		public void Clear( Boolean disposeObjects ) {

			// Get lock to '_Queue' object
			lock ( this ) {

				// On demand, also dispose the elements in the queue
				if ( disposeObjects )
					while ( _Queue.Count > 0 ) {
						// Elements are disposed while the lock is held. If one Dispose throws, the
						// rest stay queued and the events are not updated.
						Object o = _Queue.Dequeue();
						IDisposable d = o as IDisposable;
						if ( d != null )
							d.Dispose();
					}

				// Clearing the queue
				_Queue.Clear();
				// The queue is now empty, so consumers block and producers get room.
				UpdateEvents();
			}
		}


		/// <summary>
		///   Adds an object to the queue. This method blocks until there is space available in the queue.
		/// </summary>
		public void Enqueue( object obj ) {
			InternalEnqueue( obj, Timeout.Infinite );
		}


		/// <summary>
		///   Adds an object to the queue with timeout
		/// </summary>
		///
		public void Enqueue( object obj, int millisecondsTimeout ) {
			// Negative values, including Timeout.Infinite, are rejected here, so an infinite wait
			// is only reachable through the overload without a timeout.
			if ( millisecondsTimeout < 0 )
				throw new ArgumentOutOfRangeException( "millisecondsTimeout", millisecondsTimeout, "The millisecondsTimeout parameter must be zero or higher in the call to SynchronizedQueue.Enqueue" );
			InternalEnqueue( obj, millisecondsTimeout );
		}


		/// <summary>
		///   Dequeues an object from this queue. This operation blocks until an element is available
		/// </summary>
		public object Dequeue() {
			return InternalDequeue( Timeout.Infinite );
		}


		/// <summary>
		///   Dequeues an object from this queue with an additional timeout
		/// </summary>
		///
		public object Dequeue( int millisecondsTimeout ) {
			if ( millisecondsTimeout < 0 )
				throw new ArgumentOutOfRangeException( "millisecondsTimeout", millisecondsTimeout, "The millisecondsTimeout parameter must be zero or higher in the call to SynchronizedQueue.Dequeue" );
			return InternalDequeue( millisecondsTimeout );
		}


		/// <summary>
		///   Dispose routine including finalizer functionality
		/// </summary>
		/// <remarks>
		///   Any object currently in the queue, which implements IDisposable will
		///   also be disposed.
		/// </remarks>
		///
		private void Dispose( bool disposing ) {

			// The finalizer path does nothing here, because other managed objects may already be
			// finalized.
			if ( disposing && !_Disposed ) try {

				// Get lock to '_Queue' object
				lock ( this ) {

					// Iterate the queue and dispose the objects
					while ( _Queue.Count > 0 ) {
						Object o = _Queue.Dequeue();
						IDisposable d = o as IDisposable;
						if ( d != null )
							d.Dispose();
					}
				}

				// Dispose dynamic members
				_Queue = null;
				_FullEvent.Close();
				_EmptyEvent.Close();

			// Update _Disposed state
			} finally {
				// The object is marked disposed even if an element's Dispose throws, so a second
				// call does not retry the cleanup.
				_Disposed = true;
			}

			GC.SuppressFinalize( this );
		}
		public void Dispose() {
			Dispose( true );
		}



		/// <summary>
		///   Verifies that the object is not disposed
		/// </summary>
		void CheckDisposed() {
			if ( _Disposed )
				throw new ObjectDisposedException( "SynchronizedQueue" );
		}



		int _QueueSize = 0;
		Queue _Queue = new Queue();
		/// <summary>
		/// These are auto-reset events, so each successful wait lets one thread through and resets
		/// the event. UpdateEvents must run after every change to re-arm them. Room starts
		/// signalled and items start unsignalled, because the queue is empty.
		/// </summary>
		AutoResetEvent _FullEvent = new AutoResetEvent( true );
		AutoResetEvent _EmptyEvent = new AutoResetEvent( false );
		bool _Disposed = false;
		bool _Aborted = false;
	}
}
