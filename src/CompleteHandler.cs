using System;

namespace InstrumentInterface
{
	/// <summary>
	/// Object change delegate template.
	/// </summary>
	public delegate void CompleteHandler(object sender, OperationEventArgs change);
}
