/*
 * Supplies errno, native memory and per-thread signals, with threads named by their LibCThread
 * ids. errno and the blocked mask are per thread through ThreadStatic fields. Pending signals sit
 * in one shared table under its own lock: __pthread_kill sets bits there and pulses, and __sigwait
 * waits on that monitor and takes a matching bit.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Runtime.InteropServices;
using System.Threading;

namespace OpenSystem.C {

	// The part of the C runtime that MathFunctions and libpthread call.
	public static unsafe class libc
	{
		public const int EPERM = 1;
		public const int ESRCH = 3;
		public const int ENOMEM = 12;
		public const int EFAULT = 14;
		public const int EINVAL = 22;

		public const int PTHREAD_CANCEL_ENABLE = 0;
		public const int PTHREAD_CANCEL_DISABLE = 1;
		public const int PTHREAD_CANCEL_DEFERRED = 0;
		public const int PTHREAD_CREATE_JOINABLE = 0;
		public const int PTHREAD_CREATE_DETACHED = 1;
		public const int CLOCK_THREAD_CPUTIME_ID = 3;

		public const int SIG_BLOCK = 0;
		public const int SIG_UNBLOCK = 1;
		public const int SIG_SETMASK = 2;

		static int references;

		[ThreadStatic]
		static int* errno_storage;

		[ThreadStatic]
		static long self;

		[ThreadStatic]
		static uint blocked_signals;

		// signals sent to each thread and not yet taken by sigwait
		static readonly Dictionary<long, uint> pending_signals = new Dictionary<long, uint> ();

		// libc in this subset has nothing to set up or tear down: it only counts its references.
		public static void AcquireInitialization ()
		{
			lock (typeof (libc)) {
				references++;
			}
		}

		public static void ReleaseInitialization ()
		{
			lock (typeof (libc)) {
				references--;
			}
		}

		public static int* __errno_location ()
		{
			// Each thread gets its own zeroed cell on first use, so errno reads 0 on a thread
			// until something sets it.
			if (errno_storage == null)
				errno_storage = (int*) NativeMemory.AllocZeroed (sizeof (int));
			return errno_storage;
		}

		public static int errno {
			get { return *__errno_location (); }
			set { *__errno_location () = value; }
		}

		public static void* __malloc (uint size)
		{
			return NativeMemory.Alloc (size);
		}

		public static void free (void* ptr)
		{
			NativeMemory.Free (ptr);
		}

		public static void* memset (void* s, int c, uint n)
		{
			NativeMemory.Fill (s, n, (byte) c);
			return s;
		}

		// A thread that pthread_create did not make is registered the first time it asks.
		public static long __pthread_self ()
		{
			if (self == 0)
				self = LibCThread.__libc_thread_register (Thread.CurrentThread, null);
			return self;
		}

		public static void __libc_thread_set_self (long id)
		{
			self = id;
		}

		public static int __pthread_kill (long thread, int sig)
		{
			if (LibCThread.__libc_thread_object (thread) == null) {
				errno = ESRCH;
				return -1;
			}
			// Signals run 1 to 32, one bit each: signal n is bit n - 1 of a uint, so 10 is 0x200.
			// Signal 0 only checks that the target exists.
			if (sig < 0 || sig > 32) {
				errno = EINVAL;
				return -1;
			}
			if (sig == 0)
				return 0;
			lock (pending_signals) {
				pending_signals [thread] = pending_signals.GetValueOrDefault (thread) | 1u << (sig - 1);
				Monitor.PulseAll (pending_signals);
			}
			return 0;
		}

		public static int __pthread_sigmask (int how, UInt32* set, UInt32* oset)
		{
			uint mask = blocked_signals;
			if (set != null) {
				switch (how) {
				case SIG_BLOCK:
					mask |= *set;
					break;
				case SIG_UNBLOCK:
					mask &= ~*set;
					break;
				case SIG_SETMASK:
					mask = *set;
					break;
				default:
					errno = EINVAL;
					return -1;
				}
			}
			// oset gets the mask as it stood before this call. A bad how returns before the store,
			// so the mask stays as it was.
			if (oset != null)
				*oset = blocked_signals;
			blocked_signals = mask;
			return 0;
		}

		public static int __sigwait (UInt32* set, int* sig)
		{
			long thread = __pthread_self ();
			uint pending;
			lock (pending_signals) {
				// The loop rechecks after every wake, since PulseAll wakes all waiters for any
				// thread's signal. With pending 0x900 and set 0x800, TrailingZeroCount gives 11,
				// so sig is 12 and only bit 11 is cleared.
				while (((pending = pending_signals.GetValueOrDefault (thread)) & *set) == 0)
					Monitor.Wait (pending_signals);
				*sig = BitOperations.TrailingZeroCount (pending & *set) + 1;
				pending_signals [thread] = pending & ~(1u << (*sig - 1));
			}
			return 0;
		}
	}
}
