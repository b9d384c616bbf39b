/*
 * Lists attribute identifiers; its only member, the simulator attribute, has value zero.
 */
namespace InstrumentInterface
{
	public enum BenchAttributes
	{
		SimulatorAttribute = 0
	}
}
