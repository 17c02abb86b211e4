/*
 * Declares the unmanaged layouts that back the pthread handles, attribute objects and bookkeeping
 * lists used by libpthread. Synchronization objects hold an opaque monitor pointer, and attribute
 * structs hold plain integer fields that the get/set functions read and write. Three kinds of
 * singly linked list node are also declared: cleanup handlers, per-thread key values, and
 * registered keys with their destructors. A shared counter reference-counts library
 * initialization.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using OpenSystem.C;
using sigset_t = System.UInt32;
                        
#pragma warning disable 169
#pragma warning disable 649

[Serializable]
public unsafe struct __pthread_barrier_s
{
  public __pthread_mutex_s __lock;
  public __pthread_cond_s __condition;
  public uint __desired_count;
  public uint __current_count;
}
	
[Serializable]
public unsafe struct __pthread_barrierattr_s
{
  public int __pshared;
}

[Serializable]
public unsafe struct __pthread_cond_s
{
  public int __lock;
  /// <summary>
  /// Set to null by pthread_cond_init and not otherwise assigned in these files.
  /// </summary>
  public __pthread_mutex_s *__wait_mutex;
}

[Serializable]
public unsafe struct __pthread_condattr_s
{
  public int __pshared;
  public int __clock_id;
}

[Serializable]
public unsafe struct __pthread_mutex_s
{
  public void *__m_monitor;
}

[Serializable]
public unsafe struct __pthread_mutexattr_s
{
  public int __mutex_kind;
  public int __mutex_pshared;
}

[Serializable]
public unsafe struct __pthread_rwlock_s
{
  public __pthread_mutex_s __lock;
}

[Serializable]
public unsafe struct __pthread_rwlockattr_s
{
  public __pthread_mutexattr_s __attr;
}

[Serializable]
public unsafe struct __sem_s
{
  public void *__sem_monitor;  
  public int __sem_value;
}

[Serializable]
public unsafe struct __pthread_attr_s
{
  public int __detachstate;
  public int __schedpolicy;
  public sched_param __schedparam;
  public int __inheritsched;
  public int __scope;
  public uint __guardsize;
  public int __stackaddr_set;
  public void *__stackaddr;
  public uint __stacksize;
}

[Serializable]
public unsafe struct _pthread_cleanup_buffer
{
  /// <summary>
  /// Invoked with __arg when pthread_exit pops this buffer; __prev points to the buffer pushed just
  /// before it, so handlers run last-pushed first.
  /// </summary>
  public delegate*<void*, void> __routine;
  public void *__arg;
  public int __canceltype;
  public _pthread_cleanup_buffer *__prev;
}

[Serializable]
public unsafe struct sched_param
{
  public int __sched_priority;
}

[Serializable]
[StructLayout (LayoutKind.Explicit, Size = 4)]
public struct RawInt
{
  [FieldOffset (0)]
  [SpecialName]
  public int elem__;
}

[Serializable]
struct IntBox
{
  public int value;
}

/// <summary>
/// Node of a thread's own key/value list. It is prepended by pthread_setspecific and freed by
/// __pt_destroy_keys when the thread ends.
/// </summary>
[Serializable]
public unsafe struct pthread_key_data_t
{
	public Int64 key;
	public void* value;
	public pthread_key_data_t* next;
}

/// <summary>
/// Node of the process-wide key registry. key values start at 1, and destr_function may be null.
/// </summary>
[Serializable]
public unsafe struct pthread_key_info_t
{
	public Int64 key;
	public delegate*<void*, void> destr_function;
	public pthread_key_info_t* next;
}

[Serializable]
public unsafe struct sem_named_t
{
	public sbyte* name;

	public __sem_s sem;

	public int refcount;

	public sem_named_t* next;
}

sealed class InitCounter
{
	/// <summary>
	/// Number of outstanding AcquireInitialization calls, read and changed only while locking
	/// typeof(InitCounter). Work happens only on the 0→1 and 1→0 transitions.
	/// </summary>
	public static int count;
}
