using System;
using System.Collections;
using System.Threading;
using LORVITRA.Threading;

namespace LORVITRA.CoRoutines
{
    #region CoRoutine class

    /// <summary>
    /// This is a co-routine implemented as a class that inherits from
    /// <see cref="CoRoutines.CoRoutine"/>. It is intended to be used as a
    /// base class for a co-routine that wants to implement method(s)
    /// exposing the results of its co-routine logic.
    /// </summary>
	public abstract class CoRoutine : IDisposable, IEnumerable
    {
        private bool _Disposed = false;

        /// <summary>
        /// This is the method where you implement the actual co-routine logic.
        /// This method is executed in a separate thread.
        /// </summary>
        protected abstract void Run();

        #region Constructors

        /// <summary>
        /// Create an instance of the <see cref="CoRoutines.CoRoutine"/> class.
        /// </summary>
        /// <param name="priority"><see cref="ThreadPriority"/> to use when running the implemented co-routine logic.</param>
        /// <param name="cacheSize">Size of cache for co-routine results.</param>
        public CoRoutine(ThreadPriority priority, int cacheSize)
        {
            _Priority = priority;
            _Queue = new SynchronizedQueue(cacheSize);
        }

        /// <summary>
        /// Create an instance of the <see cref="CoRoutines.CoRoutine"/> class.
        /// </summary>
        /// <param name="priority"><see cref="ThreadPriority"/> to use when running the implemented co-routine logic.</param>
        public CoRoutine(ThreadPriority priority) : this(priority, 1) { }

        /// <summary>
        /// Create an instance of the <see cref="CoRoutines.CoRoutine"/> class.
        /// </summary>
        /// <param name="cacheSize">Size of cache for co-routine results.</param>
        public CoRoutine(int cacheSize) : this(ThreadPriority.Normal, cacheSize) { }

        /// <summary>
        /// Create an instance of the <see cref="CoRoutines.CoRoutine"/> class.
        /// </summary>
        public CoRoutine() : this(ThreadPriority.Normal, 1) { }

        /// <summary>
        /// Finalizer that will be called if <see cref="Dispose()"/> is not called.
        /// </summary>
        ~CoRoutine() { Dispose(false); }

        #endregion Constructors

        #region Methods meant to execute the co-routine in a separate thread

        private object _Current = null;
        private bool _Done = false;
        private ThreadPriority _Priority = ThreadPriority.Normal;
        private SynchronizedQueue _Queue = null;
        private Thread _Thread = null;
        private string _ThreadName = null;
        private bool _Aborted = false;

        /// <summary>
        /// Implements the actual co-routine logic to be executed in a separate thread, as
        /// designated by the <see cref="ThreadPriority"/> parameter passed to the constructor
        /// of this instance.
        /// </summary>
        private void ThreadCode()
        {
            // Run executes on the background thread. An exception it throws is queued so that Next
            // rethrows it on the consumer's thread, and a null is always queued last as the
            // end-of-results marker. Neither is queued once Abort has set _Aborted, because the
            // queue has been aborted and no consumer is waiting.
            try { this.Run(); }
            catch (Exception exc) { if (_Aborted == false) _Queue.Enqueue(exc); }
            finally { if (_Aborted == false) _Queue.Enqueue(null); }
        }

        #endregion Methods meant to execute the co-routine in a separate thread

        #region Methods to be used by derived classes

        /// <summary>
        /// Call this method as you encounter "yield" points within your co-routine logic.
        /// </summary>
        /// <param name="value"></param>
        /// <exception cref="ObjectDisposedException">If the consumed <see cref="CoRoutine"/> has been disposed.</exception>
        protected virtual void Yield(object value)
        {
            CheckDisposed();
            // Each value is wrapped so that a yielded null or a yielded Exception is not mistaken
            // for the end marker or for a producer failure.
            try { _Queue.Enqueue(new QueueItem(value)); }
            catch (SynchronizedQueueException exc)
            {
                // An interrupted wait inside the queue counts as a normal stop request rather than
                // an error. Any other queue failure propagates out of Run and reaches the consumer
                // through ThreadCode.
                if ((exc.InnerException is ThreadInterruptedException) == false)
					throw;
            }
            // If the consumer aborted while this thread was waiting, the thread ends itself here
            // so that Run does not continue past the yield point.
            if (_Aborted)
                _Thread.Abort();
        }
        /// <summary>
        /// This method is called the first time a result is requested, to create and start the thread that
        /// runs the co-routine logic. If you override this method to provide additional required initialization logic for
        /// your <see cref="CoRoutine"/> you should remember to call the base method implementation as the first line(s) of code
        /// within your own overrided <see cref="CreateThread"/> method.
        /// </summary>
        /// <remarks>Network logic needs to be created in this method if the network logic code requires
        /// to be run in the consumed co-routines separate thread context.</remarks>
        /// <exception cref="ObjectDisposedException">If the consumed <see cref="CoRoutine"/> has been disposed.</exception>
        protected virtual void CreateThread()
        {
            CheckDisposed();
            _Thread = new Thread(new ThreadStart(this.ThreadCode));
            // As a background thread, an unfinished co-routine does not keep the process alive.
            _Thread.IsBackground = true;
            // ThreadName is read only here, so it must be set before the first call to Next for
            // that run.
            if (_ThreadName != null)
                _Thread.Name = _ThreadName;
            _Thread.Priority = _Priority;
            _Thread.Start();
        }
        /// <summary>
        /// This method cleans-up any system resources allocated by the <see cref="CreateThread"/> method. If you
        /// override this method to provide additional cleanup logic you need to remember to call the base method implementation
        /// as the last line(s) of code in your own overrided <see cref="CleanupThread"/> method.
        /// </summary>
        /// <remarks>Cleaning up of network connections that was created in <see cref="CreateThread"/> should
        /// be cleaned up in this method, since it might require running in the consumed co-routine thread context.</remarks>
        /// <exception cref="ObjectDisposedException">If the consumed <see cref="CoRoutine"/> has been disposed.</exception>
        protected virtual void CleanupThread()
        {
            CheckDisposed();
            _Thread = null;
            _Done = true;
            _Current = null;
        }
        /// <summary>
        /// This method is meant to be called every time the co-routine logic is to be restarted in a fresh state. If
        /// you override this method you need to remember to call the base method implementation as the first line(s) of
        /// code within your overrided <see cref="ResetState"/> method.
        /// </summary>
        protected virtual void ResetState()
        {
            CheckDisposed();
        }
        /// <summary>
        /// This method can be overridden by derived classes to enable the classes to do additional cleanup logic after
        /// <see cref="CoRoutine"/> has disposed of its own consumed resources.
        /// </summary>
        protected virtual void InternalDispose() { }
        /// <summary>
        /// This method is typically called by methods exposing the co-routines functionality to
        /// make sure they are not called if the <see cref="CoRoutine"/> has been aborted. Typically
        /// the methods exposing functionality will not be called if the co-routine has been exhausted,
        /// in which case the <see cref="Next"/> method will return false.
        /// </summary>
        /// <exception cref="CoRoutineAbortedException"></exception>
        protected virtual void CheckAborted()
        {
            if (_Aborted)
                throw new CoRoutineAbortedException("CoRoutine has been aborted, Reset() must be called before next call to Next()");
        }

        #endregion Methods to be used by derived classes

        #region Methods and properties that can be called by consumers of classes derived from this class

        /// <summary>
        /// Aborts the <see cref="CoRoutine"/> if active. If this method is called before any call
        /// to <see cref="Next"/> method, this method is a NoOp.
        /// </summary>
        /// <exception cref="ObjectDisposedException">If the consumed <see cref="CoRoutine"/> has been disposed.</exception>
        public void Abort()
        {
            CheckDisposed();
            if (_Thread != null)
            {
                // If an abort is already pending, only the reference is dropped. The thread is not
                // aborted, joined or cleaned up a second time.
                if ((_Thread.ThreadState & ThreadState.AbortRequested) != 0)
                    _Thread = null;
                else
                {
                    // _Aborted must be set before Thread.Abort so that ThreadCode's catch and
                    // finally blocks skip enqueuing into the aborted queue.
                    _Aborted = true;
                    _Thread.Abort();
                    // Releases a producer or consumer blocked in the queue, so that Join below can
                    // return.
                    _Queue.Abort();
                    // CleanupThread must run only after the producer has fully stopped, so it
                    // cannot race with Yield.
                    _Thread.Join();
                    CleanupThread();
                }
            }
        }
        /// <summary>
        /// Calling this method will first call the <see cref="Abort()"/> method and then put
        /// the <see cref="CoRoutine"/> in a ready-to-use state again so that subsequent calls
        /// to <see cref="Next"/> will restart the co-routine.
        /// </summary>
        /// <param name="disposeObjects"></param>
        /// <exception cref="ObjectDisposedException">If the consumed <see cref="CoRoutine"/> has been disposed.</exception>
        public void Reset(bool disposeObjects)
        {
            CheckDisposed();
            this.Abort();
            // The producer is aborted first so it cannot add items while the queue is cleared.
            // disposeObjects is passed through to the queue.
            _Queue.Clear(disposeObjects);
            _Done = false;
            // Clearing both flags, together with _Thread being null after the abort, makes the
            // next call to Next start a fresh thread.
            _Aborted = false;
            this.ResetState();
        }
        /// <summary>
        /// This defaults to calling the <see cref="Reset(bool)"/> method with passing true as the method
        /// parameter.
        /// </summary>
        /// <exception cref="ObjectDisposedException">If the consumed <see cref="CoRoutine"/> has been disposed.</exception>
        public void Reset()
        {
            this.Reset(true);
        }
        /// <summary>
        /// Runs the co-routine to the next yield point, meaning the first time it is called subsequent to
        /// calls to either the <see cref="Abort()"/> or the <see cref="Reset()"/> methods it returns the result
        /// from the first "yield" point, the second time it is called it returns the result from the second "yield"
        /// point, and so on.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="CoRoutineAbortedException">If the <see cref="Abort()"/> method has been called before the first call to <see cref="Next"/>.</exception>
        /// <exception cref="ObjectDisposedException">If the consumed <see cref="CoRoutine"/> has been disposed.</exception>
        public bool Next()
        {
            CheckDisposed();
            CheckAborted();
            if (_Done == true)
                return false;
            if (_Thread == null)
                CreateThread();
            QueueItem val;
            try
            {
                object obj = _Queue.Dequeue();
                // A QueueItem carries a yielded value. A null is the end marker that ThreadCode
                // queues when Run finishes.
                if (obj is QueueItem || obj == null)
                    val = obj as QueueItem;
                else
                {
                    // A failure thrown inside Run is rethrown here, on the consumer's thread.
                    if (obj is Exception)
                        throw (Exception)obj;
                    throw new InvalidCastException("Internal error #1, unable to cast object received to either System.Exception or LORVITRA.CoRoutines.CoRoutine.QueueItem");
                }
            }
            catch (SynchronizedQueueException exc)
            {
                // An interrupted wait is treated like the end of results.
                if (exc.InnerException is ThreadInterruptedException)
                    val = null;
                else
                    throw;
            }
            if (val != null)
                _Current = val.Item;
            else
            {
                // Marking the routine done makes later calls return false without reading from the
                // queue again.
                _Current = null;
                _Done = true;
                CleanupThread();
            }
            // Returns true only when a value was received. After this, Current holds that value.
            return _Done == true ? false : true;
        }
        /// <summary>
        /// Returns all results provided by the co-routine from its current state to its natural
        /// out-of-data state.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="ObjectDisposedException">If the <see cref="CoRoutine"/> has been disposed.</exception>
        public object[] GetRest()
        {
            CheckDisposed();
            System.Collections.ArrayList objs = new System.Collections.ArrayList();
            // This loop continues from the current position, not from the start. If the routine is
            // already exhausted, an empty array is returned. If it has been aborted, CheckAborted
            // in Next throws.
            while (this.Next())
                objs.Add(_Current);
            object[] rets = new object[objs.Count];
            for (int i=0; i < objs.Count; ++i)
                rets[i] = objs[i];
            return rets;
        }
        /// <summary>
        /// This method should usually not be called by user code because .Net
        /// calls it through the <see cref="IEnumerator.Current"/> property it implements.
        /// </summary>
        public object Current
        {
            get
            {
                CheckDisposed();
                // After exhaustion Current is always null, even though the last value was stored
                // earlier.
                if (_Done == true)
                    return null;
                return _Current;
            }
        }
        /// <summary>
        /// The thread name that is assigned to the system thread of your <see cref="CoRoutine"/> if you need
        /// one for debugging purposes.
        /// </summary>
        public string ThreadName
        {
            get { return _ThreadName; }
            set { _ThreadName = value; }
        }


        #endregion Methods and properties that can be called by consumers of classes derived from this class

        #region IDisposable implementation

        private void Dispose(bool disposing)
        {
            // Thread and queue cleanup runs only on an explicit Dispose. The finalizer path leaves
            // managed objects untouched.
            if (disposing == true && _Disposed == false)
            {
                try
                {
                    // Abort runs while _Disposed is still false, so its CheckDisposed passes.
                    this.Abort();
                    _Queue.Dispose();
                    _Queue = null;
                    this.InternalDispose();
                }
                finally { _Disposed = true; }
            }
            // The finalizer is suppressed on every call, including calls made from the finalizer
            // itself.
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Call this method to dispose of any unmanaged resources and make sure
        /// the co-routines separate thread has been properly terminated.
        /// </summary>
        public void Dispose() { this.Dispose(true); }
        private void CheckDisposed()
        {
			if(_Disposed)
				throw new ObjectDisposedException("CoRoutine");
        }

        #endregion IDisposable implementation

        #region IEnumerable implementation

        /// <summary>
        /// Returns an <see cref="IEnumerator"/> that can be used for foreach loops on instances of
        /// this <see cref="CoRoutine"/> class.
        /// </summary>
        /// <returns></returns>
        public IEnumerator GetEnumerator() { return new Enumerator(this); }
        /// <summary>
        /// Every enumerator wraps the same CoRoutine, so two enumerators share one position and one
        /// producer thread.
        /// </summary>
        private class Enumerator : IEnumerator
        {
            private CoRoutine _CoRoutine;
            public Enumerator(CoRoutine coRoutine)
            {
                if (coRoutine == null)
                    throw new ArgumentNullException("coRoutine", "CoRoutine parameter cannot be null when constructing CoEnumerator.Enumerator");
                _CoRoutine = coRoutine;
            }
            /// <summary>
            /// Restarts the co-routine and disposes queued objects, because Reset() passes true.
            /// </summary>
            public void Reset() { _CoRoutine.Reset(); }
            public object Current { get { return _CoRoutine.Current; } }
            public bool MoveNext() { return _CoRoutine.Next(); }
        }
        /// <summary>
        /// This wrapper exists so the queue can distinguish a yielded value from the null end
        /// marker and from a queued Exception.
        /// </summary>
        private class QueueItem
        {
            private object _Item;
            public QueueItem(object item) { _Item = item; }
            public object Item { get { return _Item; } }
        }

        #endregion IEnumerable implementation
    }

    #endregion CoRoutine class

    #region CoRoutineException class

    /// <summary>
    /// The protected serialization constructor lets this [Serializable] exception be deserialized.
    /// </summary>
    [Serializable]
    public class CoRoutineException : Exception
	{
		protected CoRoutineException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info,context) { }
		public CoRoutineException(string message, Exception innerException) : base(message,innerException) { }
		public CoRoutineException(string message) : base(message) { }
		public CoRoutineException() { }
	}

    #endregion CoRoutineException class

    #region CoRoutineAbortedException class

    /// <summary>
    /// This is thrown by CheckAborted when Next is called after Abort and before Reset.
    /// </summary>
    [Serializable]
    public class CoRoutineAbortedException : CoRoutineException
    {
        protected CoRoutineAbortedException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
        public CoRoutineAbortedException(string message, Exception innerException) : base(message, innerException) { }
        public CoRoutineAbortedException(string message) : base(message) { }
        public CoRoutineAbortedException() { }
    }

    #endregion CoRoutineAbortedException class
}
