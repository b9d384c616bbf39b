/*
 * Codes for LED status: no error, motors, blanking or measure, numbered zero to three.
 */
namespace InstrumentInterface
{
	public enum LEDStatus
	{
		NoError = 0,
		Motors = 1,
		Blanking = 2,
		Measure  = 3
	}
}
