/*
 * Hands out ids for threads and maps each id back to its Thread and a state object. Every call
 * locks the table, so any thread may call in.
 */
using System.Collections.Generic;
using System.Threading;

namespace OpenSystem.C {

	// The table of threads that libc knows, by id.
	public static class LibCThread
	{
		static readonly Dictionary<long, (Thread thread, object state)> threads = new Dictionary<long, (Thread, object)> ();
		static long last_id;

		public static long __libc_thread_register (Thread thread, object state)
		{
			lock (threads) {
				// Ids count up from 1 and none is given twice, so an id of 0 never names a thread.
				// An unknown or removed id reads as null in both lookups.
				threads [++last_id] = (thread, state);
				return last_id;
			}
		}

		public static void __libc_thread_unregister (long id)
		{
			lock (threads) {
				threads.Remove (id);
			}
		}

		public static Thread __libc_thread_object (long id)
		{
			lock (threads) {
				return threads.TryGetValue (id, out var entry) ? entry.thread : null;
			}
		}

		public static object __libc_thread_state (long id)
		{
			lock (threads) {
				return threads.TryGetValue (id, out var entry) ? entry.state : null;
			}
		}
	}
}
