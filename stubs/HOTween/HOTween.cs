// Stand-in for HOTween: starts and kills tweens, and runs them every frame from one hidden kept object.
using System.Collections.Generic;
using UnityEngine;

namespace Holoville.HOTween
{
	public static class HOTween
	{
		private static readonly List<Tweener> tweens = new List<Tweener>();
		private static readonly List<Sequence> sequences = new List<Sequence>();
		private static HOTweenRunner runner;

		public static Tweener To(object target, float duration, TweenParms parms)
		{
			EnsureRunner();
			Tweener tween = new Tweener(target, duration, parms);
			if(parms.delay <= 0 && tween.Advance(0))
			{
				Complete(tween);
				return tween;
			}
			tweens.Add(tween);
			return tween;
		}

		public static void Kill(object target)
		{
			string id = target as string;
			if(id != null)
			{
				tweens.RemoveAll(t => t.id == id);
				sequences.RemoveAll(s => s.id == id);
			}
			else
			{
				tweens.RemoveAll(t => t.target == target);
				sequences.RemoveAll(s => s.Has(target));
			}
		}

		internal static void Detach(Tweener tween)
		{
			tweens.Remove(tween);
		}

		internal static void Add(Sequence sequence)
		{
			EnsureRunner();
			if(!sequences.Contains(sequence)) sequences.Add(sequence);
		}

		// A runner gone with its world (destroyed, or forgotten by an engine reset) takes that world's tweens with it.
		private static void EnsureRunner()
		{
			if(runner != null) return;
			tweens.Clear();
			sequences.Clear();
			GameObject go = new GameObject("HOTween");
			Object.DontDestroyOnLoad(go);
			runner = go.AddComponent<HOTweenRunner>();
		}

		internal static void Step(float scaledDt, float realDt)
		{
			foreach(Tweener tween in tweens.ToArray())
			{
				if(!tweens.Contains(tween)) continue;
				if(tween.TargetGone)
				{
					tweens.Remove(tween);
					continue;
				}
				float dt = tween.parms.updateType == UpdateType.TimeScaleIndependentUpdate ? realDt : scaledDt;
				if(tween.Advance(dt))
				{
					tweens.Remove(tween);
					Complete(tween);
				}
			}
			foreach(Sequence sequence in sequences.ToArray())
			{
				if(!sequences.Contains(sequence)) continue;
				if(sequence.tweens.Exists(t => t.TargetGone))
				{
					sequences.Remove(sequence);
					continue;
				}
				if(sequence.Advance(scaledDt)) sequences.Remove(sequence);
			}
		}

		private static void Complete(Tweener tween)
		{
			if(tween.parms.onComplete != null) tween.parms.onComplete();
		}
	}

	internal class HOTweenRunner : MonoBehaviour
	{
		private float lastRealtime;

		void Awake()
		{
			lastRealtime = Time.realtimeSinceStartup;
		}

		void Update()
		{
			float now = Time.realtimeSinceStartup;
			float realDt = now - lastRealtime;
			lastRealtime = now;
			HOTween.Step(Time.deltaTime, realDt);
		}
	}
}
