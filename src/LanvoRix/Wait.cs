using UnityEngine;
using System.Collections;

namespace LanvoRix
{
	/// <summary>
	/// Convenient static methods for specific Yield statements.  Instead of doing:
	/// 
	/// yield return new WaitForSeconds(4.0);
	/// 
	/// You could do:
	/// 
	/// yield return Wait.UntilTrue(() => { yourCustomYieldCheckHere; });
	/// 
	/// Other types of yields are supported, such as Minutes, Milliseconds, Days, and Hours
	/// </summary>
	public class Wait
	{
		/// <summary>
		/// Returns the predicate itself; the scheduler consuming the yield is expected to poll it.
		/// </summary>
		public static System.Func<bool> UntilTrue(System.Func<bool> isDone)
		{
			return isDone;			
		}

		public static IEnumerator UntilTrue(System.Func<bool> isDone, double intervals)
		{
			while (!isDone.Invoke())
            {
                // Yields the time one interval from now each time the predicate is false; the
                // scheduler reads a number as the time to resume at.
                yield return IXBERO.Scheduling.Timing.time + intervals;
            }
		}
		
		/// <summary>
		/// Polls once per Unity frame, for use with StartCoroutine rather than the scheduler.
		/// </summary>
		public static IEnumerator UnityUntilTrue(System.Func<bool> isDone)
		{
			while (!isDone.Invoke())
                yield return null;
		}

		public static IEnumerator Milliseconds(double amount)
		{
			// Converts to seconds and adds Timing.time: 500 ms yields Timing.time + 0.5.
			yield return IXBERO.Scheduling.Timing.time + (amount / 1000.0d);
		}
		
		public static IEnumerator Seconds(double amount)
		{
			yield return IXBERO.Scheduling.Timing.time + amount;
		}
		
		public static IEnumerator Minutes(double amount)
		{
			yield return IXBERO.Scheduling.Timing.time + (amount * 60.0d);
		}

		public static IEnumerator Hours(double amount)
		{
			yield return IXBERO.Scheduling.Timing.time + (amount * 60.0d * 60.0d);
		}
		
		public static IEnumerator Days(double amount)
		{
			// One day is 86400 seconds, so 2 days yields Timing.time + 172800.
			yield return IXBERO.Scheduling.Timing.time + (amount * 60.0d * 60.0d * 24.0d);
		}

		public static IEnumerator Frame()
		{
			yield return null;
		}
		
		public static IEnumerator Frames(int count)
		{
			for (int i = 0; i < count; i++)
                yield return Frame();
		}
	} 
}
