using System;
using System.Windows.Forms;

namespace InstrumentInterface
{
	/// <summary>
	/// Summary description for IEditDevicees.
	/// </summary>
	public interface IEditDeviceSettings
	{
		/// <summary>
		/// The settings travel as an XML string, so the editor and the device must agree on the
		/// same XML layout.
		/// </summary>
		void UpdateControlFromXml(object AppContext, string XmlSettings);
		string GetXmlFromControl(object AppContext);

		/// <summary>
		/// After this method is called the return value of both UpdateControlFromXml, and GetXmlFromControl are undefined
		/// in a sense that if you call them they will through a bunch of annoying information messages. the reason is simple
		/// the underlying settings control either really does not have the values passed to the methods previously stated or
		/// some of the values passed to the methods are either outside of the valid rangess leterally cannot be displayed on the 
		/// control. In boths cases the most recent call to AreControlContentsValied will tell you wether the GUI has un-loaded
		/// its device setting on the bench object. 
		/// </summary>
		/// <returns></returns>
		bool AreControlContentsValid(object AppContext);

		/// <summary>
		/// When false, edits stay in the control until they are read back with GetXmlFromControl.
		/// </summary>
		bool SendChangesImmediatley { get; set; }
		int WhatControlsToDisplay { get; set; }
   		object AppContext { get; set; }
		
		IDevice DeviceBeingEdited { get; }
		/// <summary>
		/// Lets the editor make the device count as active while it is shown, whatever the device's
		/// own Active value is.
		/// </summary>
		bool ForceDeviceActive { get; set; }	
		/// <summary>
		/// Entering and Leaving take the instrument so the editor can act on it as it becomes
		/// visible or hidden.
		/// </summary>
		void Entering(IInstrument Instrument);
		void Leaving(IInstrument Instrument);
	}
}
