// Stand-in for HOTween: a tween that moves named public properties or fields of its target (float, Vector3, Color).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween
{
	public class Tweener
	{
		private class Channel
		{
			public Func<object> get;
			public Action<object> set;
			public object start;
			public object end;
		}

		internal readonly object target;
		internal readonly float duration;
		internal readonly TweenParms parms;
		private readonly List<Channel> channels = new List<Channel>();
		private float elapsed;
		private bool started;

		internal Tweener(object target, float duration, TweenParms parms)
		{
			this.target = target;
			this.duration = duration;
			this.parms = parms;
			Type type = target.GetType();
			foreach(KeyValuePair<string, object> prop in parms.props)
			{
				PropertyInfo property = type.GetProperty(prop.Key, BindingFlags.Public | BindingFlags.Instance);
				FieldInfo field = type.GetField(prop.Key, BindingFlags.Public | BindingFlags.Instance);
				Channel channel = new Channel { end = prop.Value };
				if(property != null && property.CanRead && property.CanWrite)
				{
					channel.get = () => property.GetValue(target);
					channel.set = v => property.SetValue(target, v);
				}
				else if(field != null)
				{
					channel.get = () => field.GetValue(target);
					channel.set = v => field.SetValue(target, v);
				}
				else
				{
					Debug.Log("HOTween: " + type.Name + " has no public property or field " + prop.Key);
					continue;
				}
				channels.Add(channel);
			}
		}

		internal string id { get { return parms.id; } }
		internal float span { get { return parms.delay + duration; } }

		internal bool TargetGone
		{
			get { return target is UnityEngine.Object && (UnityEngine.Object)target == null; }
		}

		// Advances by dt; true once the tween has reached its end.
		internal bool Advance(float dt)
		{
			elapsed += dt;
			if(elapsed < parms.delay) return false;
			float t = duration > 0 ? (elapsed - parms.delay) / duration : 1;
			ApplyAt(Math.Min(t, 1));
			return t >= 1;
		}

		// Sets the values at a fraction t (0..1) of the duration; the start values are read the first time.
		internal void ApplyAt(float t)
		{
			if(!started)
			{
				started = true;
				foreach(Channel channel in channels) channel.start = channel.get();
			}
			float k = t >= 1 ? 1 : Ease(t);
			foreach(Channel channel in channels)
			{
				channel.set(Lerp(channel.start, channel.end, k));
			}
		}

		internal bool Started { get { return started; } }

		private float Ease(float t)
		{
			switch(parms.easeType)
			{
			case EaseType.EaseInQuad:
				return t * t;
			case EaseType.EaseInOutCubic:
				return t < 0.5f ? 4 * t * t * t : 1 - (float)Math.Pow(-2 * t + 2, 3) / 2;
			case EaseType.EaseInOutSine:
				return -((float)Math.Cos(Math.PI * t) - 1) / 2;
			case EaseType.EaseOutExpo:
				return 1 - (float)Math.Pow(2, -10 * t);
			case EaseType.EaseOutElastic:
				{
					if(t <= 0) return 0;
					float d = duration > 0 ? duration : 1;
					float p = parms.period > 0 ? parms.period : d * 0.3f;
					float a = parms.amplitude;
					float s;
					if(a < 1)
					{
						a = 1;
						s = p / 4;
					}
					else
					{
						s = p / (2 * (float)Math.PI) * (float)Math.Asin(1 / a);
					}
					return a * (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t * d - s) * (2 * Math.PI) / p) + 1;
				}
			// Ease types without a case here fall back to a linear curve. HOTween gives each of
			// its ease types its own curve, so any other type passed to TweenParms.Ease moves
			// linearly only in this stub.
			default:
				return t;
			}
		}

		private static object Lerp(object start, object end, float k)
		{
			if(k == 1) return start is float ? Convert.ToSingle(end) : end;
			if(start is float)
			{
				float a = (float)start;
				return a + (Convert.ToSingle(end) - a) * k;
			}
			if(start is Vector3)
			{
				Vector3 a = (Vector3)start;
				Vector3 b = (Vector3)end;
				return new Vector3(a.x + (b.x - a.x) * k, a.y + (b.y - a.y) * k, a.z + (b.z - a.z) * k);
			}
			if(start is Color)
			{
				Color a = (Color)start;
				Color b = (Color)end;
				return new Color(a.r + (b.r - a.r) * k, a.g + (b.g - a.g) * k, a.b + (b.b - a.b) * k, a.a + (b.a - a.a) * k);
			}
			// Values other than float, Vector3 and Color do not move gradually here: they keep
			// their start value and jump to the end only once the eased value reaches 1. HOTween
			// also interpolates types such as Vector2, Quaternion and int through its plugins.
			return k >= 1 ? end : start;
		}
	}
}
