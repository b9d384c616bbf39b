using System;

namespace InstrumentInterface
{
	/// <summary>
	/// Object change delegate template.
	/// </summary>
	public delegate void HasChangedHandler(object sender, OperationEventArgs change);
}
