/*
 * Flag enum of device roles; each member is a distinct bit, so roles can be combined.
 */
using System;

namespace InstrumentInterface
{
	[FlagsAttribute]
	public enum DeviceType 
	{
		MainInstrument = 0x0001,
		SampleHandler = 0x0002,
		DataProducer = 0x0004,
		MultiSampleHandler = 0x0008
	}
}
