// Stand-in for HOTween: the ease, update and loop kinds.
namespace Holoville.HOTween
{
	public enum EaseType
	{
		Linear,
		EaseInQuad,
		EaseInOutCubic,
		EaseInOutSine,
		EaseOutExpo,
		EaseOutElastic,
	}

	public enum UpdateType
	{
		Update,
		TimeScaleIndependentUpdate,
	}

	public enum LoopType
	{
		Yoyo,
	}
}
