/*
 * Holds the repeat count that SelectorTimer treats as repeating forever.
 */
namespace Galrovio
{
	public class GalrovioConstants
	{
		public const uint kRepeatForever = 0xfffffffe;
	}
}
