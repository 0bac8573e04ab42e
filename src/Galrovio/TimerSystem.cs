/*
 * Stores countdown timers in SaveSystem under a name so they can be checked later. Setup saves the
 * current time, measured in seconds from a fixed reference moment, together with the duration in
 * seconds under the name plus "_duration". TimeLeft reads both back and returns the seconds
 * remaining, or 0.
 */
using UnityEngine;

namespace Galrovio
{
	public class TimerSystem : MonoBehaviour 
	{
		public static void SetupTimerInHour(string timerName, float durationInHour)
		{
			// Example: 2 hours is stored as 7200 seconds.
			SetupTimerInSec(timerName, durationInHour * 3600f);
		}

		public static void SetupTimerInMin(string timerName, float durationInMin)
		{
			SetupTimerInSec(timerName, durationInMin * 60f);
		}

		public static void SetupTimerInSec(string timerName, float durationInSec)
		{
			double currTime = System.DateTime.UtcNow.Subtract(new System.DateTime(2013, 1, 1, 0, 0, 0)).TotalSeconds;

			SaveSystem.SetDouble(timerName, currTime);
			SaveSystem.SetFloat(timerName + "_duration", durationInSec);
			
			Debug.Log("TimerSystem - Setup new timer '" + timerName + "' for duration: " + durationInSec + " sec");
		}

		public static double TimeLeftInHour(string timerName)
		{
			return TimeLeftInSec(timerName) / 3600.0;
		}

		public static double TimeLeftInMin(string timerName)
		{
			return TimeLeftInSec(timerName) / 60.0;
		}
		
		public static double TimeLeftInSec(string timerName)
		{
			// UTC time from DateTime is used, not frame time.
			double lastTime = SaveSystem.GetDouble(timerName);
			
			double currTime = System.DateTime.UtcNow.Subtract(new System.DateTime(2013, 1, 1, 0, 0, 0)).TotalSeconds;
			double elapsedTime = currTime - lastTime;
			float durationInSec = SaveSystem.GetFloat(timerName + "_duration");
			
			// Example: a 600-second timer set 250 seconds ago leaves 350.
			double timeLeft = durationInSec - elapsedTime;

			// A stored value of 0 is taken to mean the timer was never set up.
			if(lastTime == 0 || durationInSec == 0)
			{
				Debug.Log(timerName + " - Timer Time Left: not setup");
				return 0;
			}

			Debug.Log(timerName + " - Timer Time Left: " + timeLeft + " sec");

			// Once the timer has expired the result is 0, never negative.
			if(elapsedTime >= durationInSec) return 0;
			return timeLeft;
		}


	}
}
