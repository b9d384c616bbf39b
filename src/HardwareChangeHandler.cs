namespace InstrumentInterface
{
	/// <summary>
	/// This is the description for the delegate that takes care of a hardware event.
	/// </summary>
	public delegate void HardwareChangeHandler(object sender, HardwareEventArgs change);
}
