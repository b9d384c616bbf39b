using System;

namespace InstrumentInterface
{
	/// <summary>
	/// Object change delegate template.
	/// </summary>
	public delegate void BeginHandler(object sender, OperationEventArgs change);
}
