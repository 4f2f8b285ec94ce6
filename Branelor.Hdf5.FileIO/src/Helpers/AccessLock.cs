/*
 * Process-wide gate: Lock takes the one signal, waiting while it is held, and Release returns it.
 */
using System.Threading;

namespace Branelor.Hdf5.FileIO.Helpers
{
	public static class AccessLock
	{
		private static AutoResetEvent accessLock = new AutoResetEvent(true);

		public static void Lock()
		{
			accessLock.WaitOne();
		}

		public static void Release()
		{
			accessLock.Set();
		}
	}

}
