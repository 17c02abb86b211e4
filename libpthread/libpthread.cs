/*
 * Runs POSIX threads on managed threads. pthread_create wraps the C start routine in a
 * ManagedThread, registers it with LibCThread to get a long id, and starts it as a background
 * Thread. pthread_exit runs the thread's cleanup handlers and throws ThreadExitException, which
 * __pt_thread_run catches so the saved value becomes the exit value. Cancellation is a flag that
 * takes effect only when the target reaches pthread_testcancel. Thread-specific data lives in a
 * per-thread list, and ManagedThread.Start destroys that list when the thread finishes.
 * Initialization is reference-counted through InitCounter and triggered lazily by InitTrigger's
 * static constructor.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using OpenSystem.C;

#pragma warning disable 169 // unused fields

[ModuleScope]
public sealed unsafe partial class libpthread
{
	static __pthread_mutex_s __thread_fork_lock;
	static long _gettimeofday_iotime;
	/// <summary>
	/// Newest key first; entries are prepended under lock (typeof (pthread_key_info_t)) and never
	/// removed.
	/// </summary>
	static pthread_key_info_t* __pthread_key_infos;

	/// <summary>
	/// ThreadStatic, so each thread walks only its own values; the head starts null on every new
	/// thread.
	/// </summary>
	[ThreadStatic]
	static pthread_key_data_t* __thread_specific_data;

	public static int pthread_cond_init (__pthread_cond_s* cond, __pthread_condattr_s* cond_attr)
	{
		cond->__lock = 0;
		cond->__wait_mutex = null;
		return 0;
	}

	public static int pthread_cond_destroy (__pthread_cond_s* cond)
	{
		return 0;
	}

	public static int pthread_barrierattr_init (__pthread_barrierattr_s* attr)
	{
		attr->__pshared = 0;
		return 0;
	}

	public static int pthread_barrierattr_destroy (__pthread_barrierattr_s* attr)
	{
		return 0;
	}

	public static int pthread_barrierattr_getpshared (__pthread_barrierattr_s* attr, int* pshared)
	{
		*pshared = attr->__pshared;
		return 0;
	}

	public static int pthread_barrierattr_setpshared (__pthread_barrierattr_s* attr, int pshared)
	{
		attr->__pshared = pshared;
		return 0;
	}

	[ThreadStatic]
	static RawInt cleanup;

	/// <summary>
	/// Written by pthread_exit and read in __pt_thread_run's catch on the same thread, so it needs
	/// no locking.
	/// </summary>
	[ThreadStatic]
	static void* return_value;

	/// <summary>
	/// Top of this thread's cleanup-handler stack, linked through __prev.
	/// </summary>
	[ThreadStatic]
	static _pthread_cleanup_buffer* cleanup_buffer;

	public static void pthread_testcancel ()
	{
		ManagedThread state;
		state = (ManagedThread) LibCThread.__libc_thread_state (libc.__pthread_self ());
		// A null state means nothing is cancelled; a set flag ends the thread with (void*) -1 as
		// its exit value.
		if (state != null && state.Cancelled) {
			pthread_exit ((void*) -1);
		}
	}

	public static void pthread_exit (void* retval)
	{
		_pthread_cleanup_buffer* buffer;
		// The buffer is unlinked before its routine runs, so a handler that itself calls
		// pthread_exit continues with the remaining handlers instead of rerunning itself.
		while ((buffer = cleanup_buffer) != null) {
			cleanup_buffer = buffer->__prev;
			buffer->__routine (buffer->__arg);
		}
		return_value = retval;
		// Unwinds the C frames up to the catch in __pt_thread_run; Start's finally then runs the
		// key destructors.
		throw new ThreadExitException ();
	}

	public static int pthread_condattr_init (__pthread_condattr_s* attr)
	{
		attr->__pshared = 0;
		attr->__clock_id = 0;
		return 0;
	}

	public static int pthread_condattr_destroy (__pthread_condattr_s* attr)
	{
		return 0;
	}

	public static int pthread_condattr_getpshared (__pthread_condattr_s* attr, int* pshared)
	{
		*pshared = attr->__pshared;
		return 0;
	}

	public static int pthread_condattr_setpshared (__pthread_condattr_s* attr, int pshared)
	{
		attr->__pshared = pshared;
		return 0;
	}

	public static int pthread_condattr_getclock (__pthread_condattr_s* attr, int* clock_id)
	{
		*clock_id = attr->__clock_id;
		return 0;
	}

	public static int pthread_condattr_setclock (__pthread_condattr_s* attr, int clock_id)
	{
		attr->__clock_id = clock_id;
		return 0;
	}

	/// <summary>
	/// Order matters: the id must be registered and handed to the state before thr.Start, because
	/// Start reads it at once. Background threads do not keep the process alive.
	/// </summary>
	public static long __pt_thread_create (void* start, void* arg)
	{
		ManagedThread state = new ManagedThread (start, arg);
		Thread thr = new Thread (state.Start);
		thr.IsBackground = true;
		long id = LibCThread.__libc_thread_register (thr, state);
		state.SetThreadId (id);
		thr.Start ();
		return id;
	}

	public static void* __pt_thread_run (long id, void* start, void* arg)
	{
		try {
			// start arrives as void* and is cast back to the C signature; a ThreadExitException
			// returns the value pthread_exit saved.
			return ((delegate*<void*, void*>) start) (arg);
		} catch (ThreadExitException) {
			return return_value;
		}
	}

	/// <summary>
	/// Waits for the thread, copies its exit value (null when there is no ManagedThread state),
	/// then unregisters the id. An unknown id sets ESRCH and returns -1.
	/// </summary>
	public static int pthread_join (long id, void** thread_return)
	{
		Thread thr = LibCThread.__libc_thread_object (id);
		ManagedThread state = (ManagedThread) LibCThread.__libc_thread_state (id);
		if (thr == null) {
			*libc.__errno_location () = libc.ESRCH;
			return -1;
		}
		// The checks before and after the blocking Join make this a cancellation point for the
		// caller.
		pthread_testcancel ();
		// Join returns only after Start's finally has run, so ExitValue and the key destructors
		// are complete.
		thr.Join ();
		if (state != null) {
			if (thread_return != null) {
				*thread_return = state.ExitValue;
			}
		} else {
			if (thread_return != null) {
				*thread_return = null;
			}
		}
		LibCThread.__libc_thread_unregister (id);
		pthread_testcancel ();
		return 0;
	}

	/// <summary>
	/// If the thread has already exited, the id is unregistered here; otherwise Start's finally
	/// unregisters it once it sees Detached.
	/// </summary>
	public static int pthread_detach (long id)
	{
		Thread thr = LibCThread.__libc_thread_object (id);
		ManagedThread state = (ManagedThread) LibCThread.__libc_thread_state (id);
		if (thr == null) {
			*libc.__errno_location () = libc.ESRCH;
			return -1;
		}
		if (state != null) {
			state.Detached = true;
			if (state.Exited)
				LibCThread.__libc_thread_unregister (id);
		}
		return 0;
	}

	/// <summary>
	/// Only records the request, and only while the target's CancelState is PTHREAD_CANCEL_ENABLE;
	/// a blocked target is not woken.
	/// </summary>
	public static int pthread_cancel (long id)
	{
		Thread thr = LibCThread.__libc_thread_object (id);
		ManagedThread state = (ManagedThread) LibCThread.__libc_thread_state (id);
		if (thr == null) {
			*libc.__errno_location () = libc.ESRCH;
			return -1;
		}
		if (state != null) {
			if (state.CancelState == libc.PTHREAD_CANCEL_ENABLE)
				state.Cancelled = true;
		}
		return 0;
	}

	/// <summary>
	/// The new state is stored without validation. With no ManagedThread state, the call reports
	/// DISABLE and changes nothing.
	/// </summary>
	public static int pthread_setcancelstate (int state, int* oldstate)
	{
		ManagedThread thr = (ManagedThread) LibCThread.__libc_thread_state (libc.__pthread_self ());
		if (thr != null) {
			if (oldstate != null)
				*oldstate = thr.CancelState;
			thr.CancelState = state;
		} else {
			if (oldstate != null)
				*oldstate = libc.PTHREAD_CANCEL_DISABLE;
		}
		return 0;
	}

	/// <summary>
	/// CancelType is recorded only; pthread_cancel and pthread_testcancel consult CancelState
	/// alone.
	/// </summary>
	public static int pthread_setcanceltype (int type, int* oldtype)
	{
		ManagedThread thr = (ManagedThread) LibCThread.__libc_thread_state (libc.__pthread_self ());
		if (thr != null) {
			if (oldtype != null)
				*oldtype = thr.CancelType;
			thr.CancelType = type;
		} else {
			if (oldtype != null)
				*oldtype = libc.PTHREAD_CANCEL_DEFERRED;
		}
		return 0;
	}

	/// <summary>
	/// Returns -1 for an unknown id, 1 if detached, and 0 otherwise. Callers use the negative
	/// result as their "no such thread" check.
	/// </summary>
	public static int __pt_thread_is_detached (long id)
	{
		Thread thr = LibCThread.__libc_thread_object (id);
		ManagedThread state = (ManagedThread) LibCThread.__libc_thread_state (id);
		if (thr == null)
			return -1;
		if (state != null)
			return state.Detached ? 1 : 0;
		return 0;
	}

	[SpecialName]
	[OpenSystem.C.Initializer]
	static void InitializePthreadMutex ()
	{
		__thread_fork_lock.__m_monitor = null;
	}

	public static int pthread_spin_destroy (int* _lock)
	{
		return 0;
	}

	static long __pthread_key_last;

	/// <summary>
	/// Key numbers come from a pre-incremented counter starting at 0, so the first key is 1, the
	/// next 2, and so on.
	/// </summary>
	public static int pthread_key_create (long* key, delegate*<void*, void> destr_function)
	{
		pthread_key_info_t* key_info;
		key_info = (pthread_key_info_t*) libc.__malloc ((uint) sizeof (pthread_key_info_t));
		key_info->destr_function = destr_function;
		lock (typeof (pthread_key_info_t)) {
			key_info->key = ++__pthread_key_last;
			key_info->next = __pthread_key_infos;
			__pthread_key_infos = key_info;
		}
		*key = key_info->key;
		return 0;
	}

	/// <summary>
	/// Called from ManagedThread.Start on the finishing thread. Each node is unlinked before its
	/// destructors run, and each registry entry with a matching key gets the non-null value. One
	/// pass only; values set by destructors are freed on later loop iterations without destructor
	/// rounds for them.
	/// </summary>
	public static void __pt_destroy_keys ()
	{
		pthread_key_data_t* key_data;
		pthread_key_info_t* key_info;
		while ((key_data = __thread_specific_data) != null) {
			__thread_specific_data = key_data->next;
			for (key_info = __pthread_key_infos; key_info != null; key_info = key_info->next) {
				if (key_info->key == key_data->key && key_info->destr_function != null && key_data->value != null)
					key_info->destr_function (key_data->value);
			}
			libc.free (key_data);
		}
	}

	/// <summary>
	/// The key stays in the registry, so its destructor still runs at thread exit.
	/// </summary>
	public static int pthread_key_delete (long key)
	{
		return 0;
	}

	public static int pthread_setspecific (long key, void* pointer)
	{
		// Forces InitTrigger's static constructor, which acquires library initialization if no one
		// has yet.
		RuntimeHelpers.RunClassConstructor (typeof (InitTrigger).TypeHandle);
		pthread_key_data_t* key_data;
		// An existing entry for the key is overwritten; otherwise a new node is prepended. The key
		// is not checked against the registry.
		for (key_data = __thread_specific_data; key_data != null; key_data = key_data->next) {
			if (key_data->key == key) {
				key_data->value = pointer;
				return 0;
			}
		}
		key_data = (pthread_key_data_t*) libc.__malloc ((uint) sizeof (pthread_key_data_t));
		if (key_data == null) {
			libc.errno = libc.ENOMEM;
			return -1;
		}
		key_data->key = key;
		key_data->value = pointer;
		key_data->next = __thread_specific_data;
		__thread_specific_data = key_data;
		return 0;
	}

	public static void* pthread_getspecific (long key)
	{
		RuntimeHelpers.RunClassConstructor (typeof (InitTrigger).TypeHandle);
		pthread_key_data_t* key_data;
		for (key_data = __thread_specific_data; key_data != null; key_data = key_data->next) {
			if (key_data->key == key) {
				return key_data->value;
			}
		}
		// A key never set on this thread and a key set to null both return null.
		return null;
	}

	public static int pthread_kill (long thread, int sig)
	{
		return libc.__pthread_kill (thread, sig);
	}

	/// <summary>
	/// gsignal is an alias of raise, which signals the calling thread.
	/// </summary>
	[StrongAliasFor ("raise")]
	public static int gsignal (int sig)
	{
		return raise (sig);
	}

	public static int raise (int sig)
	{
		return libc.__pthread_kill (pthread_self (), sig);
	}

	public static long pthread_self ()
	{
		return libc.__pthread_self ();
	}

	public static int pthread_sigmask (int how, UInt32* set, UInt32* oset)
	{
		return libc.__pthread_sigmask (how, set, oset);
	}

	public static int sigwait (UInt32* set, int* sig)
	{
		int r;
		// Cancellation point: a pending cancel is acted on before and after waiting.
		pthread_testcancel ();
		r = libc.__sigwait (set, sig);
		pthread_testcancel ();
		return r;
	}

	public static int pthread_mutexattr_init (__pthread_mutexattr_s* attr)
	{
		// New attributes default to the timed kind and not process-shared.
		attr->__mutex_kind = (int) pthread_mutex_kind.PTHREAD_MUTEX_TIMED_NP;
		attr->__mutex_pshared = 0;
		return 0;
	}

	public static int pthread_mutexattr_destroy (__pthread_mutexattr_s* attr)
	{
		return 0;
	}

	public static int pthread_mutexattr_getpshared (__pthread_mutexattr_s* attr, int* pshared)
	{
		*pshared = attr->__mutex_pshared;
		return 0;
	}

	public static int pthread_mutexattr_setpshared (__pthread_mutexattr_s* attr, int pshared)
	{
		attr->__mutex_pshared = pshared;
		return 0;
	}

	public static int pthread_mutexattr_settype (__pthread_mutexattr_s* attr, int kind)
	{
		attr->__mutex_kind = kind;
		return 0;
	}

	public static int pthread_mutexattr_gettype (__pthread_mutexattr_s* attr, int* kind)
	{
		*kind = attr->__mutex_kind;
		return 0;
	}

	/// <summary>
	/// Only stored and reported back; it does not affect scheduling.
	/// </summary>
	static int __concurrency_level;
	[SpecialName]
	[OpenSystem.C.Initializer]
	static void InitializeConcurrency ()
	{
		__concurrency_level = 0;
	}

	public static int pthread_getconcurrency ()
	{
		RuntimeHelpers.RunClassConstructor (typeof (InitTrigger).TypeHandle);
		return __concurrency_level;
	}

	public static int pthread_setconcurrency (int new_level)
	{
		RuntimeHelpers.RunClassConstructor (typeof (InitTrigger).TypeHandle);
		// A negative level sets EINVAL; 0 and above are accepted, for example 4 is stored as 4.
		if (new_level < 0) {
			libc.errno = libc.EINVAL;
			return -1;
		}
		__concurrency_level = new_level;
		return 0;
	}

	/// <summary>
	/// The same thread-CPU clock id is returned whatever thread is passed.
	/// </summary>
	public static int pthread_getcpuclockid (long thread, int* clock_id)
	{
		*clock_id = libc.CLOCK_THREAD_CPUTIME_ID;
		return 0;
	}

	/// <summary>
	/// The handlers are ignored and never called.
	/// </summary>
	public static int pthread_atfork (delegate*<void> prepare, delegate*<void> parent, delegate*<void> child)
	{
		return 0;
	}

	public static void pthread_kill_other_threads_np ()
	{
	}

	/// <summary>
	/// Head of the named-semaphore list and its mutex, both reset by InitializeGnuSemaphore.
	/// </summary>
	static sem_named_t* __gsem_named;

	static __pthread_mutex_s named_gsem_mutex;

	[SpecialName]
	[OpenSystem.C.Initializer]
	static void InitializeGnuSemaphore ()
	{
		named_gsem_mutex.__m_monitor = null;
		__gsem_named = null;
	}

	public static int pthread_create (long* thread, __pthread_attr_s* attr, delegate*<void*, void*> start_routine, void* arg)
	{
		*thread = __pt_thread_create ((void*) start_routine, arg);
		// The thread is already running when it is detached, so it may have exited; pthread_detach
		// then unregisters it at once. Other attribute fields are ignored.
		if (attr != null && attr->__detachstate != libc.PTHREAD_CREATE_JOINABLE) {
			pthread_detach (*thread);
		}
		return 0;
	}

	public static int pthread_equal (long thread1, long thread2)
	{
		return thread1 == thread2 ? 1 : 0;
	}

	public static int pthread_yield ()
	{
		return 0;
	}

	/// <summary>
	/// Priority changes are always refused with EPERM.
	/// </summary>
	public static int pthread_setschedparam (long target_thread, int policy, sched_param* param)
	{
		RuntimeHelpers.RunClassConstructor (typeof (InitTrigger).TypeHandle);
		libc.errno = libc.EPERM;
		return -1;
	}

	public static int pthread_getschedparam (long target_thread, int* policy, sched_param* param)
	{
		RuntimeHelpers.RunClassConstructor (typeof (InitTrigger).TypeHandle);
		// Null outputs give EFAULT and unknown threads ESRCH; any known thread reports SCHED_OTHER
		// at priority 0.
		if (policy == null || param == null) {
			libc.errno = libc.EFAULT;
			return -1;
		}
		if (__pt_thread_is_detached (target_thread) < 0) {
			libc.errno = libc.ESRCH;
			return -1;
		}
		*policy = (int) __sched_policy.SCHED_OTHER;
		param->__sched_priority = 0;
		return 0;
	}

	public static int pthread_setschedprio (long thread, int prio)
	{
		RuntimeHelpers.RunClassConstructor (typeof (InitTrigger).TypeHandle);
		libc.errno = libc.EPERM;
		return -1;
	}

	public static int pthread_attr_init (__pthread_attr_s* attr)
	{
		// Zeroes every field, including the stack address and the __stackaddr_set flag.
		libc.memset (attr, 0, (uint) sizeof (__pthread_attr_s));
		return 0;
	}

	public static int pthread_attr_destroy (__pthread_attr_s* attr)
	{
		return 0;
	}

	public static int pthread_attr_setdetachstate (__pthread_attr_s* attr, int detachstate)
	{
		attr->__detachstate = detachstate;
		return 0;
	}

	public static int pthread_attr_getdetachstate (__pthread_attr_s* attr, int* detachstate)
	{
		*detachstate = attr->__detachstate;
		return 0;
	}

	public static int pthread_attr_setschedparam (__pthread_attr_s* attr, sched_param* param)
	{
		attr->__schedparam = *param;
		return 0;
	}

	public static int pthread_attr_getschedparam (__pthread_attr_s* attr, sched_param* param)
	{
		*param = attr->__schedparam;
		return 0;
	}

	public static int pthread_attr_setschedpolicy (__pthread_attr_s* attr, int policy)
	{
		attr->__schedpolicy = policy;
		return 0;
	}

	public static int pthread_attr_getschedpolicy (__pthread_attr_s* attr, int* policy)
	{
		*policy = attr->__schedpolicy;
		return 0;
	}

	public static int pthread_attr_setinheritsched (__pthread_attr_s* attr, int inherit)
	{
		attr->__inheritsched = inherit;
		return 0;
	}

	public static int pthread_attr_getinheritsched (__pthread_attr_s* attr, int* inherit)
	{
		*inherit = attr->__inheritsched;
		return 0;
	}

	public static int pthread_attr_setscope (__pthread_attr_s* attr, int scope)
	{
		attr->__scope = scope;
		return 0;
	}

	public static int pthread_attr_getscope (__pthread_attr_s* attr, int* scope)
	{
		*scope = attr->__scope;
		return 0;
	}

	public static int pthread_attr_setguardsize (__pthread_attr_s* attr, uint guardsize)
	{
		attr->__guardsize = guardsize;
		return 0;
	}

	public static int pthread_attr_getguardsize (__pthread_attr_s* attr, uint* guardsize)
	{
		*guardsize = attr->__guardsize;
		return 0;
	}

	public static int pthread_attr_setstackaddr (__pthread_attr_s* attr, void* stackaddr)
	{
		attr->__stackaddr = stackaddr;
		// Setting an address marks __stackaddr_set; pthread_attr_setstacksize leaves that flag
		// alone.
		attr->__stackaddr_set = 1;
		return 0;
	}

	public static int pthread_attr_getstackaddr (__pthread_attr_s* attr, void** stackaddr)
	{
		*stackaddr = attr->__stackaddr;
		return 0;
	}

	public static int pthread_attr_setstack (__pthread_attr_s* attr, void* stackaddr, uint stacksize)
	{
		attr->__stackaddr = stackaddr;
		attr->__stacksize = stacksize;
		attr->__stackaddr_set = 1;
		return 0;
	}

	public static int pthread_attr_getstack (__pthread_attr_s* attr, void** stackaddr, uint* stacksize)
	{
		*stackaddr = attr->__stackaddr;
		*stacksize = attr->__stacksize;
		return 0;
	}

	public static int pthread_attr_setstacksize (__pthread_attr_s* attr, uint stacksize)
	{
		attr->__stacksize = stacksize;
		return 0;
	}

	public static int pthread_attr_getstacksize (__pthread_attr_s* attr, uint* stacksize)
	{
		*stacksize = attr->__stacksize;
		return 0;
	}

	/// <summary>
	/// Only the detach state reflects the thread; every other field is left as pthread_attr_init
	/// set it.
	/// </summary>
	public static int pthread_getattr_np (long th, __pthread_attr_s* attr)
	{
		RuntimeHelpers.RunClassConstructor (typeof (InitTrigger).TypeHandle);
		int detached;
		detached = __pt_thread_is_detached (th);
		if (detached < 0) {
			libc.errno = libc.ESRCH;
			return -1;
		}
		pthread_attr_init (attr);
		attr->__detachstate = detached == 0 ? libc.PTHREAD_CREATE_JOINABLE : libc.PTHREAD_CREATE_DETACHED;
		return 0;
	}

	/// <summary>
	/// The buffer belongs to the caller and must stay valid until pthread_exit pops it.
	/// </summary>
	public static void _pthread_cleanup_push (_pthread_cleanup_buffer* buffer, delegate*<void*, void> routine, void* arg)
	{
		RuntimeHelpers.RunClassConstructor (typeof (InitTrigger).TypeHandle);
		buffer->__routine = routine;
		buffer->__arg = arg;
		buffer->__canceltype = libc.PTHREAD_CANCEL_DEFERRED;
		buffer->__prev = cleanup_buffer;
		cleanup_buffer = buffer;
	}

	[SpecialName]
	public static void AcquireInitialization ()
	{
		// Only the first caller (count 0→1) goes on to initialize; later callers just add to the
		// count.
		lock (typeof (InitCounter)) {
			if (InitCounter.count++ != 0) {
				return;
			}
		}
		libc.AcquireInitialization ();
		InitializePthreadMutex ();
		InitializeConcurrency ();
		InitializeGnuSemaphore ();
	}

	[SpecialName]
	public static void ReleaseInitialization ()
	{
		// Only the call that brings the count back to 0 releases the libc initialization.
		lock (typeof (InitCounter)) {
			if (--InitCounter.count != 0) {
				return;
			}
		}
		libc.ReleaseInitialization ();
	}
}

/// <summary>
/// State for one created thread, shared through the LibCThread registry. Its flags are written by
/// other threads in pthread_detach, pthread_cancel and pthread_setcancelstate.
/// </summary>
unsafe class ManagedThread
{
	long id;
	void* start;
	void* arg;
	void* exitval;
	bool detached;
	bool exited;
	bool cancelled;
	int cancelState;
	int cancelType;

	public ManagedThread (void *start, void *arg)
	{
		this.start = start;
		this.arg = arg;
		this.exitval = null;
		this.detached = false;
		this.exited = false;
		this.cancelled = false;
		this.cancelState = libc.PTHREAD_CANCEL_ENABLE;
		this.cancelType = libc.PTHREAD_CANCEL_DEFERRED;
	}

	public void Start ()
	{
		try {
			// The registered id is made visible to libc.__pthread_self for this thread before the
			// C routine runs.
			libc.__libc_thread_set_self (id);
			exitval = libpthread.__pt_thread_run (id, start, arg);
		} finally {
			libpthread.__pt_destroy_keys ();
			exited = true;
			if (detached)
				LibCThread.__libc_thread_unregister (id);
		}
	}

	public void SetThreadId (long id)
	{
		this.id = id;
	}

	public void *ExitValue {
		get { return exitval; }
		set { exitval = value; }
	}

	public bool Cancelled {
		get { return cancelled; }
		set { cancelled = value; }
	}

	public bool Exited {
		get { return exited; }
		set { exited = value; }
	}

	public int CancelState {
		get { return cancelState; }
		set { cancelState = value; }
	}

	public int CancelType {
		get { return cancelType; }
		set { cancelType = value; }
	}

	public bool Detached {
		get { return detached; }
		set { detached = value; }
	}
}

/// <summary>
/// Thrown only by pthread_exit, to unwind to __pt_thread_run.
/// </summary>
sealed class ThreadExitException : Exception
{
}

sealed class InitTrigger
{
	/// <summary>
	/// Class constructors run at most once per type. The first pthread call that forces it acquires
	/// initialization unless a count is already held, and it never releases that count.
	/// </summary>
	static InitTrigger ()
	{
		bool uninitialized;
		lock (typeof (InitCounter)) {
			uninitialized = InitCounter.count == 0;
		}
		if (uninitialized)
			libpthread.AcquireInitialization ();
	}
}
