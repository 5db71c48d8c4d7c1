/*
 * Tests the threading and stream helpers with xUnit facts: a bounded synchronized queue shared by
 * a producer thread and the test thread, a coroutine subclass read through foreach, Next and
 * GetRest, and a stream wrapper that must leave its inner stream open. Waits carry timeouts, so a
 * stuck thread fails a test instead of hanging it.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Threading;
using LORVITRA.CoRoutines;
using LORVITRA.IO;
using LORVITRA.Threading;
using Xunit;

namespace LORVITRA.Tests
{
	public class ThreadingTests
	{
		[Fact]
		public void BoundedQueueCarriesItemsBetweenThreads()
		{
			// The small bound against 100 items makes the producer wait on a full queue many
			// times, and the order check shows those waits lose nothing.
			SynchronizedQueue queue = new SynchronizedQueue(2);
			Thread producer = new Thread(() => { for (int i = 0; i < 100; i++) queue.Enqueue(i); });
			producer.Start();
			int[] received = Enumerable.Range(0, 100).Select(_ => (int)queue.Dequeue(5000)).ToArray();
			producer.Join();
			Assert.Equal(Enumerable.Range(0, 100), received);
		}

		[Fact]
		public void QueueTimesOutAndAborts()
		{
			SynchronizedQueue queue = new SynchronizedQueue(1);
			Assert.Throws<SynchronizedQueueEmptyException>(() => queue.Dequeue(50));
			queue.Enqueue("x");
			Assert.Throws<SynchronizedQueueFullException>(() => queue.Enqueue("y", 50));
			Assert.Equal("x", queue.Dequeue(0));

			// Each waiter writes only its own slot of caught, so the two threads need no lock.
			Exception[] caught = new Exception[2];
			Thread[] waiters = Enumerable.Range(0, 2).Select(i => new Thread(() => { try { queue.Dequeue(); } catch (Exception e) { caught[i] = e; } })).ToArray();
			foreach (Thread waiter in waiters)
				waiter.Start();
			// The sleep lets both waiters block inside Dequeue first, so Abort is shown to wake
			// threads that are already waiting.
			Thread.Sleep(100);
			queue.Abort();
			foreach (Thread waiter in waiters)
				Assert.True(waiter.Join(5000));
			Assert.All(caught, e => Assert.IsType<SynchronizedQueueAbortedException>(e));
		}

		class Counter : CoRoutine
		{
			readonly int _To; readonly bool _Fail;
			public Counter(int to, bool fail) { _To = to; _Fail = fail; }
			protected override void Run()
			{
				for (int i = 1; i <= _To; i++)
					Yield(i);
				if (_Fail)
					throw new ApplicationException("failed in Run");
			}
		}

		[Fact]
		public void CoRoutineYieldsValuesToForeach()
		{
			using (Counter counter = new Counter(5, false))
				Assert.Equal(new object[] { 1, 2, 3, 4, 5 }, ((IEnumerable)counter).Cast<object>().ToArray());
			using (Counter counter = new Counter(5, false))
			{
				// After Next has taken 1, GetRest returns only the values not yet consumed.
				Assert.True(counter.Next());
				Assert.Equal(1, counter.Current);
				Assert.Equal(new object[] { 2, 3, 4, 5 }, counter.GetRest());
			}
		}

		[Fact]
		public void CoRoutineFailureAndAbortReachTheCaller()
		{
			using (Counter counter = new Counter(2, true))
			{
				Assert.True(counter.Next());
				Assert.True(counter.Next());
				// The third Next runs Run past its last Yield into the throw, and the exception
				// with its message comes out of Next.
				Assert.Equal("failed in Run", Assert.Throws<ApplicationException>(() => counter.Next()).Message);
			}
			using (Counter counter = new Counter(1000, false))
			{
				Assert.True(counter.Next());
				counter.Abort();
				Assert.Throws<CoRoutineAbortedException>(() => counter.Next());
			}
		}

		[Fact]
		public void DisposingTheWrapperLeavesTheStreamOpen()
		{
			MemoryStream inner = new MemoryStream();
			using (DisposableStreamWrapper wrapper = new DisposableStreamWrapper(inner))
				wrapper.Write(new byte[] { 1, 2, 3 }, 0, 3);
			// This write would fail if disposing the wrapper had closed inner.
			inner.WriteByte(4);
			Assert.Equal(new byte[] { 1, 2, 3, 4 }, inner.ToArray());
		}
	}
}
