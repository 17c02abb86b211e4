using System;

// Starts two threads with pthread_create, each taking the square root of its argument.
unsafe class Program
{
	static void* square_root (void* arg)
	{
		double* value = (double*) arg;
		*value = MathFunctions.sqrt (*value);
		return value;
	}

	static void Main ()
	{
		// The values live on Main's stack. That holds only because Main joins both threads before
		// it returns.
		double* values = stackalloc double [] { 2.0, 144.0 };
		long t1, t2;
		void* r1, r2;
		libpthread.pthread_create (&t1, null, &square_root, &values [0]);
		libpthread.pthread_create (&t2, null, &square_root, &values [1]);
		libpthread.pthread_join (t1, &r1);
		libpthread.pthread_join (t2, &r2);
		// r1 points at values[0], since square_root returns its argument.
		Console.WriteLine ("thread 1: sqrt (2) = {0}", *(double*) r1);
		Console.WriteLine ("thread 2: sqrt (144) = {0}", *(double*) r2);
	}
}
