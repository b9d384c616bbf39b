/*
 * Kinds of hardware change: devices added or removed, communication lost or restored, triggers,
 * button presses, readiness and busy states.
 */
using System;

namespace InstrumentInterface
{
	public enum HardwareChangeEventType
	{
		DeviceAdded = 0,
		DeviceRemoved = 1,
		CommunicationFailure = 2,
		CommunicationRestored = 3,
		TriggerOccurred = 4,
		UserButton = 5,
		SampleInserted = 6,
		Progress = 7,
		DeviceNotReady = 8,
		DeviceBecameReady = 9,
		SettingChanged = 10,
		DeviceOff = 11,
		DeviceBusy = 12,
		DeviceAvailable = 13
	}
}
