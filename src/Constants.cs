/// <summary>
/// Groups fixed tuning values as const fields, which the compiler copies into each place that reads
/// them, so other assemblies must be rebuilt to see a change.
/// </summary>
public class Constants
{
	public const bool isPaidVersion = false;

	public const float gravity = 30.0f;

	public const float attackWallX = 84.0f;

	public const float blenderHeight = 197.0f;
	public const float blenderWidth = 119.0f;
	public const float blenderX= 35.0f;
	
	public const float killHeight = 78.0f;
	
	public const float groundLevel = 30.0f;
	
	public const float musicHigh = 0.7f;
	public const float musicLow = 0.3f;

	public const float transitionDuration = 0.5f;

	public const float chartBoostDelay = 0.3f;



} 
