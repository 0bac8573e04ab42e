/*
 * Runs an Action after an optional delay, then every interval seconds, either a set number of
 * times or forever. Update advances the timer by elapsed seconds, scaled by Time.timeScale unless
 * it runs in real time, and calls Trigger. Cancel only sets deleteMe.
 */
using System;
using UnityEngine;

namespace Galrovio
{
	public class SelectorTimer
	{
		public Action			selector;
		public float			interval;
		protected float			elapsed;
		public bool				deleteMe;
		protected bool			runForever;
		
		public float			delay;
		public bool				isDelayed;
		public bool				isRealTime;
		public bool				deleteOnLevelChange;
		protected uint			nTimesExecuted;
		protected uint			repeat;
		
		//----------
		
		public SelectorTimer(Action theSelector, float theSeconds, uint theRepeats, float theDelay, bool theRealTime, bool theDeleteOnLevelChange)
		{
			selector = theSelector;
			// -1 marks a timer whose first Update only resets the counters and does not advance
			// time.
			elapsed = -1;
			interval = theSeconds;
			
			repeat = theRepeats;
			delay = theDelay;
			isRealTime = theRealTime;
			deleteOnLevelChange = theDeleteOnLevelChange;
			
			isDelayed = delay > 0;
			
			runForever = repeat == GalrovioConstants.kRepeatForever;
		}
		
		public void Trigger()
		{
			if (selector != null)
			{
				try
				{
					selector();
				}
				catch
				{
					Debug.Log ("GameScheduler: Error Caught - Cancelling Timer");
					Cancel();
				}
			}
			else
			{
				Debug.Log ("GameScheduler: Selector == null - Cancelling Timer");
				Cancel();
			}
		}
		
		public void Cancel()
		{
			deleteMe = true;
		}
		
		public void Update(float dt)
		{
			if (!isRealTime)
				dt *= Time.timeScale;
			
			if (elapsed == -1)
			{
				elapsed = 0;
				nTimesExecuted = 0;
			}
			else if (runForever && !isDelayed)
			{
				elapsed += dt;
				
				if (elapsed >= interval)
				{
					Trigger();
					elapsed = 0;
				}
			}
			else
			{
				elapsed += dt;
				
				if (isDelayed)
				{
					if (elapsed >= delay)
					{
						Trigger();
						// Keeps the overshoot past the delay, so 0.6 elapsed with a delay of 0.5
						// leaves 0.1 toward the first interval.
						elapsed -= delay;
						++nTimesExecuted;
						isDelayed = false;
					}
				}
				else if (elapsed >= interval)
				{
					Trigger();
					elapsed = 0;
					++nTimesExecuted;
				}
				
				// Stops after repeat+1 runs: with repeat 2, the third run makes nTimesExecuted 3
				// and cancels the timer.
				if (nTimesExecuted > repeat)
					Cancel();
			}
		}
	}
}
