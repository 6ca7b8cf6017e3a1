/*
 * Offers Thread-style members with no behaviour. Constructors, start, sleep, join and the other
 * actions return at once without doing anything, and queries return 0, false, null or an empty
 * name.
 */
using System;

namespace Java
{
	public class Thread
	{
		/// <summary>
		/// Priority constants span 0 to 2, with 1 as normal.
		/// </summary>
		public const int MAX_PRIORITY = 2;

		public const int MIN_PRIORITY = 0;

		public const int NORM_PRIORITY = 1;

		public Thread()
		{
		}

		public Thread(string name)
		{
		}

		public static int activeCount()
		{
			return 0;
		}

		public void checkAccess()
		{
		}

		public int countStackFrames()
		{
			return 0;
		}

		public static Thread currentThread()
		{
			// Returns null, so the result cannot be dereferenced.
			return null;
		}

		public void destroy()
		{
		}

		public static void dumpStack()
		{
		}

		public static int enumerate(Thread[] tarray)
		{
			return 0;
		}

		public string getName()
		{
			return string.Empty;
		}

		public int getPriority()
		{
			return 0;
		}

		public static bool holdsLock(Object obj)
		{
			return false;
		}

		public void interrupt()
		{
		}

		public static bool interrupted()
		{
			return false;
		}

		public bool isAlive()
		{
			return false;
		}

		public bool isDaemon()
		{
			return false;
		}

		public bool isInterrupted()
		{
			return false;
		}

		public void join()
		{
		}

		public void join(long millis)
		{
		}

		public void join(long millis, int nanos)
		{
		}

		public void resume()
		{
		}

		public void run()
		{
		}

		public void setDaemon(bool on)
		{
		}

		public void setName(string name)
		{
		}

		public void setPriority(int newPriority)
		{
		}

		/// <summary>
		/// Returns immediately, so code relying on it for a delay gets none.
		/// </summary>
		public static void sleep(long millis)
		{
		}

		public static void sleep(long millis, int nanos)
		{
		}

		public void start()
		{
		}

		public void stop()
		{
		}

		public void suspend()
		{
		}

		public string toString()
		{
			// Every instance reports this same fixed name, whatever was passed to the name
			// constructor.
			return "DummyThread";
		}

		public static void yield()
		{
		}
	}
}
