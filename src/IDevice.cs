/*
 * Base contract for bench devices: attribute, configuration and calibration lookup, send and read
 * calls keyed by integer codes, readiness checks against an instrument, idle, reset and shutdown,
 * descriptive properties, and a HardwareChange event for reporting changes.
 */
using System;

namespace InstrumentInterface
{
	/// <summary>
	/// Summary description for IDevice.
	/// </summary>
	public interface IDevice
	{
		object GetAttribute(int AttribID);
		object GetConfiguration();
		object GetCalibrationData();
		void SetDefaults();
		int SendToDevice(int WhatToSend);
		int ReadSettingsFromDevice(int WhatToRead);
        bool CheckForDeviceReady(IInstrument Instrument);
		int WaitForDeviceToBeReady(IInstrument Instrument);  /// timeout will be up to the subscribers
        /// <summary>
        /// Overload with a flag saying whether a user interface may be shown while waiting.
        /// </summary>
        int WaitForDeviceToBeReady(IInstrument Instrument, bool UICanBeShown);
        int GoToIdleMode();
		void Shutdown();   
		int Reset();
        object GetStatusInfo();
        IEditDeviceSettings GetDeviceUIControl();

		// Properties
		DeviceType Type { get; }
		bool Active { get; set; }
		string SerialNumber { get; }
		string Name { get; }
		string ModelNumber { get; }
		string FirmwareVersion { get; }
		string Summary { get; }
		string SummarySettings { get; }
		string SummaryReadings { get; }
		
		// Events
		event HardwareChangeHandler HardwareChange;
    }
}
