using System.Threading;

namespace InstrumentInterface
{
	/// <summary>
	/// A lock built on one integer flag that keeps the method names of a mutex, so callers written
	/// against a mutex can use it unchanged. It is not tied to a thread, so any thread may release
	/// it.
	/// </summary>
	public class MyMutex
	{
		private int m_ExclusiveAccess;

		private MyMutex() { }

		/// <summary>
		/// The name is ignored; every instance is a separate lock.
		/// </summary>
		public MyMutex(string Name)   /// unused parameter here is for backwards compatibility with mutex
		{

		}

		public bool IsLocked
		{
			get
			{
				if (m_ExclusiveAccess == 0)   /// value of zero means it's NOT locked
				{
					return false;
				}

				return true;
			}
		}

		/// <summary>
		/// Tries to take the lock, retrying every 50 ms until the time allowed runs out. With ms =
		/// 200 it tries at most four times and sleeps three times; with ms of 50 or less it tries
		/// once and never sleeps. Returns true only when this call changed the flag from 0 to 1.
		/// </summary>
		public bool WaitOne(int ms, bool dummy)    /// the 2nd parameter is to be compatible with mutex
		{
			int tries = 0;
			int beforeValue = 0;

			do 
			{		
				// Sets the flag to 1 and returns its old value in one step, so two threads can
				// never both see 0.
				beforeValue = Interlocked.Exchange(ref m_ExclusiveAccess, 1);  /// This is the atomic way to both read and write  
				tries++;
				if (beforeValue == 1 && ((tries * 50) < ms))
				{
					Thread.Sleep(50);
				}				
			} while (beforeValue == 1 && (tries*50) < ms);

			// An old value of 0 means this call took the lock.
			return (beforeValue == 1 ? false : true);
		}

		/// <summary>
		/// Clears the flag whatever its state, so a release also unlocks a lock taken by another
		/// caller.
		/// </summary>
		public void ReleaseMutex()
		{
			/// this is the atomic way to both read and write  
			Interlocked.Exchange(ref m_ExclusiveAccess, 0); 				
		}
	}
}
