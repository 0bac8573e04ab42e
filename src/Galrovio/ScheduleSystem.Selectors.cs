using System;

namespace Galrovio
{
	public partial class ScheduleSystem
	{
		/// <summary>
		/// Queues a timer. With noDuplicates, queued timers of an equal delegate (same target and
		/// method) are cancelled first, so the new timer replaces them.
		/// </summary>
		private static void ScheduleSelector(Action selector, float interval, float delay, uint repeat, bool noDuplicates, bool isRealTime, bool deleteOnLevelChange)
		{
			if (noDuplicates)
			{
				UnscheduleSelector(selector);
			}
			timerList.Add(new SelectorTimer(selector, interval, repeat, delay, isRealTime, deleteOnLevelChange));
		}

		/// <summary>
		/// Only cancels, since it may run inside tick, which removes cancelled timers afterwards.
		/// </summary>
		private static void UnscheduleSelector(Action selector)
		{
			foreach (SelectorTimer timer in timerList)
			{
				if (timer.selector == selector)
				{
					timer.Cancel();
				}
			}
		}

		public static bool ContainsSelector(Action selector)
		{
			return timerList.Exists(timer => !timer.deleteMe && timer.selector == selector);
		}
	}
}
