// Stand-in for HOTween: sequences that play their tweens in turn, looping (Yoyo: forward, then back).
using System.Collections.Generic;

namespace Holoville.HOTween
{
	public class SequenceParms
	{
		internal int loops = 1;
		internal LoopType loopType = LoopType.Yoyo;

		public SequenceParms Loops(int loops, LoopType loopType)
		{
			this.loops = loops;
			this.loopType = loopType;
			return this;
		}
	}

	public class Sequence
	{
		public string id;
		internal readonly List<Tweener> tweens = new List<Tweener>();
		private readonly SequenceParms parms;
		private int loop;
		private float loopTime;

		public Sequence(SequenceParms p)
		{
			parms = p;
		}

		public void Append(Tweener tween)
		{
			HOTween.Detach(tween);
			tweens.Add(tween);
		}

		public void Play()
		{
			HOTween.Add(this);
		}

		internal bool Has(object target)
		{
			return tweens.Exists(t => t.target == target);
		}

		private float total
		{
			get
			{
				float sum = 0;
				foreach(Tweener tween in tweens) sum += tween.span;
				return sum;
			}
		}

		// Advances by dt; true once every loop has played.
		internal bool Advance(float dt)
		{
			float total = this.total;
			if(total <= 0)
			{
				ApplyAt(0, 0);
				return true;
			}
			loopTime += dt;
			while(loopTime >= total)
			{
				ApplyAt(loop, total);
				loopTime -= total;
				loop++;
				if(loop >= parms.loops) return true;
			}
			ApplyAt(loop, loopTime);
			return false;
		}

		// Sets every tween to its state at a time of the loop: the ones not reached yet back at their
		// start (latest first), then the ones reached, in order. Odd loops of a Yoyo sequence run backwards.
		private void ApplyAt(int loopIndex, float time)
		{
			bool backward = parms.loopType == LoopType.Yoyo && loopIndex % 2 == 1;
			float pos = backward ? total - time : time;
			float[] local = new float[tweens.Count];
			float offset = 0;
			for(int i = 0; i < tweens.Count; i++)
			{
				local[i] = pos - offset - tweens[i].parms.delay;
				offset += tweens[i].span;
			}
			for(int i = tweens.Count - 1; i >= 0; i--)
			{
				if(local[i] < 0 && tweens[i].Started) tweens[i].ApplyAt(0);
			}
			for(int i = 0; i < tweens.Count; i++)
			{
				if(local[i] < 0) continue;
				float t = tweens[i].duration > 0 ? local[i] / tweens[i].duration : 1;
				tweens[i].ApplyAt(t > 1 ? 1 : t);
			}
		}
	}
}
