// Stand-in for HOTween: tween parameters (properties to move, ease, id, delay, clock, completion).
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	public class TweenParms
	{
		internal readonly List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
		internal EaseType easeType = EaseType.Linear;
		internal float amplitude;
		internal float period;
		internal string id;
		internal float delay;
		internal UpdateType updateType = Holoville.HOTween.UpdateType.Update;
		internal TweenDelegate.TweenCallback onComplete;

		public TweenParms Prop(string propName, object endValue)
		{
			props.Add(new KeyValuePair<string, object>(propName, endValue));
			return this;
		}

		public TweenParms Ease(EaseType easeType)
		{
			return Ease(easeType, 0, 0);
		}

		public TweenParms Ease(EaseType easeType, float amplitude, float period)
		{
			this.easeType = easeType;
			this.amplitude = amplitude;
			this.period = period;
			return this;
		}

		public TweenParms Id(string id)
		{
			this.id = id;
			return this;
		}

		public TweenParms Delay(float delay)
		{
			this.delay = delay;
			return this;
		}

		public TweenParms UpdateType(UpdateType updateType)
		{
			this.updateType = updateType;
			return this;
		}

		public TweenParms OnComplete(TweenDelegate.TweenCallback function)
		{
			onComplete = function;
			return this;
		}
	}
}
