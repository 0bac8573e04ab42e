/*
 * Runs timed callbacks from one persistent scheduler object that Init creates on first use. Each
 * frame, Update measures real elapsed time and passes it to tick, which advances every timer and
 * then drops the ones flagged deleteMe. After a level loads, timers flagged deleteOnLevelChange
 * are removed.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Galrovio
{
	public partial class ScheduleSystem : MonoBehaviour 
	{
		private static ScheduleSystem _sharedScheduler;
		
		/// <summary>
		/// The timer list and last timestamp are static, so they are shared by all callers and are
		/// not tied to any one scene.
		/// </summary>
		private static List<SelectorTimer> timerList = new List<SelectorTimer>();
		private static float lastRealTime = 0f;

		void Start()
		{
			// Seeding the timestamp here keeps the first Update from measuring the whole time
			// since startup.
			lastRealTime = Time.realtimeSinceStartup;
		}

		void Update()
		{
			// Real time is used so timers keep running when the time scale is changed.
			float realElapsedTime = Time.realtimeSinceStartup - lastRealTime;
			lastRealTime = Time.realtimeSinceStartup;
			tick(realElapsedTime);
		}
		
		static void Init()
		{
			if(_sharedScheduler == null)
			{
				GameObject go = new GameObject("_Schedule System");
				_sharedScheduler = go.AddComponent<ScheduleSystem>();
				go.AddComponent<DontDestroyOnLoad>();
			}
		}
		
		private static void tick(float dt)
		{
			try
			{
				// The object name shows how many timers are live, which helps when inspecting the
				// scene.
				_sharedScheduler.gameObject.name = "_Schedule System: " + timerList.Count;
			}
			catch
			{
				if(_sharedScheduler == null) 
				{
					Debug.Log("GameScheduler: Weird Error - _sharedScheduler is null");
				}
				
				if(timerList == null)
				{
					Debug.Log("GameScheduler: Weird Error - timerList is null");
				}
			}

			for (int i = 0; i < timerList.Count; ++i)
			{
				timerList[i].Update(dt);
			}

			// Removal runs backwards so that RemoveAt does not shift indices that have not been
			// checked yet.
			for (int i = timerList.Count - 1; i >= 0; --i)
			{
				if (timerList[i].deleteMe)
				{
					timerList.RemoveAt(i);
				}
			}
		}

		void OnLevelWasLoaded()
		{
			for (int i = timerList.Count - 1; i >= 0; --i)
			{
				SelectorTimer st = timerList[i];
				if (st.deleteOnLevelChange)
				{
					timerList.RemoveAt(i);
				}
			}
		}

		public static void Schedule(Action selector, float interval = 0, float delay = 0, uint repeat = GalrovioConstants.kRepeatForever, bool isRealTime = false, bool deleteOnLevelChange = true)
		{
			Init();
			// Schedule and ScheduleOnce pass true as the fifth argument, while
			// scheduleOnceWithDuplicates passes false.
			ScheduleSelector(selector, interval, delay, repeat, true, isRealTime, deleteOnLevelChange);
		}

		public static void ScheduleOnce(Action selector, float delay, bool isRealTime = false, bool deleteOnLevelChange = true)
		{
			Init();
			ScheduleSelector(selector, 0, delay, 0, true, isRealTime, deleteOnLevelChange);
		}

		public static void scheduleOnceWithDuplicates(Action selector, float delay, bool isRealTime = false, bool deleteOnLevelChange = true)
		{
			Init();
			ScheduleSelector(selector, 0, delay, 0, false, isRealTime, deleteOnLevelChange);
		}

		/// <summary>
		/// Repeats the selector, then removes it after duration seconds.
		/// </summary>
		public static void ScheduleForDuration(Action selector, float duration, float interval = 0, bool isRealTime = false, bool deleteOnLevelChange = true)
		{
			Init();
			Schedule(selector, interval, 0, GalrovioConstants.kRepeatForever, isRealTime, deleteOnLevelChange);
			// The one-shot unschedules the same delegate after duration, ending the repeat; it
			// uses the same time mode and level-change rule as the repeat.
			ScheduleOnce(() => {
				Unschedule(selector);
			}, duration, isRealTime, deleteOnLevelChange);
		}

		public static void Unschedule(Action selector)
		{
			UnscheduleSelector(selector);
		}
	}
}
