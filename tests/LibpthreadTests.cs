/*
 * Calls the library through the entry points a C caller uses: create and join, detach state,
 * cancellation with cleanup, thread-specific data, scheduling errors and signals. Thread bodies
 * are static methods passed as function pointers. Integers travel in the void* argument and return
 * value, and static volatile fields carry the rest. Every wait is bounded by limit, so a broken
 * call fails a test instead of hanging the run.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using OpenSystem.C;
using Xunit;

// Calls libpthread as a C program would, with function pointers to static methods.
public unsafe class LibpthreadTests
{
	/// <summary>
	/// These are the Linux numbers for the user signals. In a signal set each one is the bit 1
	/// &lt;&lt; (n - 1).
	/// </summary>
	const int SIGUSR1 = 10;
	const int SIGUSR2 = 12;
	static readonly TimeSpan limit = TimeSpan.FromSeconds (10);

	// runs action on a thread of its own, failing instead of hanging when it doesn't end
	static void bounded (Action action)
	{
		Assert.True (Task.Run (action).Wait (limit), "timed out");
	}

	/// <summary>
	/// Joins on a pool thread through bounded, then hands back the thread's return pointer read as
	/// a number.
	/// </summary>
	static long join (long thread)
	{
		long value = 0;
		bounded (() => {
			void* ret;
			Assert.Equal (0, libpthread.pthread_join (thread, &ret));
			value = (long) ret;
		});
		return value;
	}

	static void* twice (void* arg)
	{
		// The argument is an integer held in the pointer, not an address, so an argument of 2
		// comes back as 4.
		return (void*) ((long) arg * 2);
	}

	static void* exit_early (void* arg)
	{
		libpthread.pthread_exit (arg);
		return null;
	}

	[Fact]
	public void threads_hand_back_their_values_through_join ()
	{
		long t1, t2, t3;
		Assert.Equal (0, libpthread.pthread_create (&t1, null, &twice, (void*) 1));
		Assert.Equal (0, libpthread.pthread_create (&t2, null, &twice, (void*) 2));
		Assert.Equal (0, libpthread.pthread_create (&t3, null, &exit_early, (void*) 7));
		Assert.Equal (2, join (t1));
		Assert.Equal (4, join (t2));
		Assert.Equal (7, join (t3));
		// An id that was never handed out fails with -1 and sets errno to ESRCH.
		Assert.Equal (-1, libpthread.pthread_join (long.MaxValue, null));
		Assert.Equal (libc.ESRCH, libc.errno);
	}

	static volatile int detached_release;

	static void* wait_release (void* arg)
	{
		// Keeps the thread alive until the test has read its attributes. It ends on its own after
		// limit if the flag never comes.
		SpinWait.SpinUntil (() => detached_release != 0, limit);
		return null;
	}

	[Fact]
	public void detached_thread_reads_as_detached ()
	{
		__pthread_attr_s attr, got;
		long thread;
		libpthread.pthread_attr_init (&attr);
		libpthread.pthread_attr_setdetachstate (&attr, libc.PTHREAD_CREATE_DETACHED);
		Assert.Equal (0, libpthread.pthread_create (&thread, &attr, &wait_release, null));
		Assert.Equal (0, libpthread.pthread_getattr_np (thread, &got));
		// The release comes only after pthread_getattr_np, so the thread is still running while
		// its attributes are read.
		detached_release = 1;
		Assert.Equal (libc.PTHREAD_CREATE_DETACHED, got.__detachstate);
	}

	static volatile int cancel_ready;
	static volatile int cleanup_arg;

	static void cleanup (void* arg)
	{
		cleanup_arg = (int) (long) arg;
	}

	// leaves its cancel state as it starts: enabled, as POSIX sets it
	static void* cancellable (void* arg)
	{
		_pthread_cleanup_buffer buffer;
		libpthread._pthread_cleanup_push (&buffer, &cleanup, (void*) 5);
		// The flag is set after the push, so a cancel can't arrive before the cleanup handler is
		// in place.
		cancel_ready = 1;
		for (DateTime end = DateTime.Now + limit; DateTime.Now < end;)
			libpthread.pthread_testcancel ();
		return null;
	}

	[Fact]
	public void cancelled_thread_runs_its_cleanup_and_ends ()
	{
		long thread;
		libpthread.pthread_create (&thread, null, &cancellable, null);
		Assert.True (SpinWait.SpinUntil (() => cancel_ready != 0, limit));
		Assert.Equal (0, libpthread.pthread_cancel (thread));
		// A cancelled thread joins with -1, the pointer value of PTHREAD_CANCELED in C. Its
		// cleanup has set cleanup_arg to the pushed 5.
		Assert.Equal (-1, join (thread));
		Assert.Equal (5, cleanup_arg);
	}

	static long key;
	static int key_set;
	static long destroyed;

	static void destroy (void* value)
	{
		Interlocked.Add (ref destroyed, (long) value);
	}

	static void* set_then_read (void* arg)
	{
		libpthread.pthread_setspecific (key, arg);
		Interlocked.Increment (ref key_set);
		// Each thread waits until both have set their values, so both values are on the key at
		// once before either is read back.
		SpinWait.SpinUntil (() => Volatile.Read (ref key_set) == 2, limit);
		return libpthread.pthread_getspecific (key);
	}

	[Fact]
	public void threads_keep_their_own_specific_data ()
	{
		long k, t1, t2;
		Assert.Equal (0, libpthread.pthread_key_create (&k, &destroy));
		key = k;
		libpthread.pthread_create (&t1, null, &set_then_read, (void*) 3);
		libpthread.pthread_create (&t2, null, &set_then_read, (void*) 4);
		Assert.Equal (3, join (t1));
		Assert.Equal (4, join (t2));
		// After both joins, the destructor has run on each thread's value: 3 + 4 = 7.
		Assert.Equal (7, Interlocked.Read (ref destroyed));
	}

	[Fact]
	public void scheduling_calls_report_their_errors ()
	{
		int policy;
		sched_param param;
		Assert.Equal (0, libpthread.pthread_getschedparam (libpthread.pthread_self (), &policy, &param));
		Assert.Equal (-1, libpthread.pthread_getschedparam (libpthread.pthread_self (), null, &param));
		Assert.Equal (libc.EFAULT, libc.errno);
		Assert.Equal (-1, libpthread.pthread_getschedparam (long.MaxValue, &policy, &param));
		Assert.Equal (libc.ESRCH, libc.errno);
		// Setting the parameters is refused with EPERM, even with the policy and values just read.
		Assert.Equal (-1, libpthread.pthread_setschedparam (libpthread.pthread_self (), policy, &param));
		Assert.Equal (libc.EPERM, libc.errno);
		// A negative level fails with EINVAL, and an accepted level reads back as it was set.
		Assert.Equal (-1, libpthread.pthread_setconcurrency (-1));
		Assert.Equal (libc.EINVAL, libc.errno);
		Assert.Equal (0, libpthread.pthread_setconcurrency (4));
		Assert.Equal (4, libpthread.pthread_getconcurrency ());
	}

	static void* wait_signal (void* arg)
	{
		uint set = 1u << (SIGUSR2 - 1);
		int sig;
		libpthread.sigwait (&set, &sig);
		return (void*) sig;
	}

	[Fact]
	public void signals_reach_the_thread_they_are_sent_to ()
	{
		long thread;
		bounded (() => {
			uint set = 1u << (SIGUSR1 - 1);
			int sig;
			// Raise and sigwait run on the same pool thread. The signal stays pending for that
			// thread, so sigwait returns at once with 10.
			Assert.Equal (0, libpthread.raise (SIGUSR1));
			Assert.Equal (0, libpthread.sigwait (&set, &sig));
			Assert.Equal (SIGUSR1, sig);
		});
		libpthread.pthread_create (&thread, null, &wait_signal, null);
		Thread waiter = LibCThread.__libc_thread_object (thread);
		// The signal is sent only once the thread blocks in a wait, so it reaches a waiting
		// sigwait. The join then gives back its number, 12.
		Assert.True (SpinWait.SpinUntil (() => (waiter.ThreadState & ThreadState.WaitSleepJoin) != 0, limit));
		Assert.Equal (0, libpthread.pthread_kill (thread, SIGUSR2));
		Assert.Equal (SIGUSR2, join (thread));
	}

	[Fact]
	public void signal_masks_and_errors ()
	{
		uint set = 1u << (SIGUSR1 - 1), old;
		// The mask is per thread, and old reports it as it was before each call: 0, then the
		// SIGUSR1 bit, then 0. A null set only reads the mask.
		Assert.Equal (0, libpthread.pthread_sigmask (libc.SIG_BLOCK, &set, &old));
		Assert.Equal (0u, old);
		Assert.Equal (0, libpthread.pthread_sigmask (libc.SIG_UNBLOCK, &set, &old));
		Assert.Equal (set, old);
		Assert.Equal (0, libpthread.pthread_sigmask (libc.SIG_SETMASK, null, &old));
		Assert.Equal (0u, old);
		Assert.Equal (-1, libpthread.pthread_sigmask (7, &set, null));
		Assert.Equal (libc.EINVAL, libc.errno);
		Assert.Equal (-1, libpthread.pthread_kill (long.MaxValue, SIGUSR1));
		Assert.Equal (libc.ESRCH, libc.errno);
		// 33 is outside 0 to 32, so it fails with EINVAL.
		Assert.Equal (-1, libpthread.pthread_kill (libpthread.pthread_self (), 33));
		Assert.Equal (libc.EINVAL, libc.errno);
	}
}
