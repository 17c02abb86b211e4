/// <summary>
/// Two enums with one member each, both equal to zero.
/// </summary>
public enum pthread_mutex_kind
{
	PTHREAD_MUTEX_TIMED_NP = 0
}

public enum __sched_policy
{
	SCHED_OTHER = 0
}
