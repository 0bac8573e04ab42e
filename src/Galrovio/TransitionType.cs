namespace Galrovio
{
	/// <summary>
	/// Transition presets; each name is the transition toolkit's preset of that name.
	/// </summary>
	public enum TransitionType
	{
		FadeInLinear,
		FadeOutLinear
	}
}
