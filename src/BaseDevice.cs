/*
 * Holds a device's persisted identity fields and exposes them as read-only properties, while the
 * hardware operations are virtual stubs that return fixed values for derived devices to override.
 * The summary properties rebuild their text on every read from the settings and readings hooks and
 * cache it in a persisted field. CreateNewObject copies that field into the new object. Hardware
 * changes are raised through an event whose handlers are called one at a time.
 */
using System;
using NorleriaDefines;

namespace InstrumentInterface
{
    public abstract class BaseDevice : ParamObj.ParamObject, IDevice
    {
        public BaseDevice()
            : base()
        {

        }

        [PersistOnlyAttribute]
        protected string m_Summary;
        /// <summary>
        /// Reads Summary rather than m_Summary, so the copy receives freshly built text instead of
        /// whichever summary was cached last.
        /// </summary>
        public override object CreateNewObject()
        {
            BaseDevice base2 = base.CreateNewObject() as BaseDevice;
            base2.m_Summary = Summary;
            return base2;
        }

        [PersistOnlyAttribute]
        protected string m_SerialNumber = "";
        [AccessOnlyAttribute]
        public virtual string SerialNumber
        {
            get
            {
                return m_SerialNumber;
            }
        }
        [PersistOnlyAttribute]
        protected string m_Name = "";
        [AccessOnlyAttribute]
        public virtual string Name
        {
            get
            {
                return m_Name;
            }
        }
        [PersistOnlyAttribute]
        protected string m_ModelNumber = "";
        [AccessOnlyAttribute]
        public virtual string ModelNumber
        {
            get
            {
                return m_ModelNumber;
            }
        }
        [PersistOnlyAttribute]
        protected string m_FirmwareVersion = "";
        [AccessOnlyAttribute]
        public virtual string FirmwareVersion
        {
            get
            {
                return m_FirmwareVersion;
            }
        }

        /// <summary>
        /// BaseInstrument's device lookup matches on Type together with Active, so a derived device
        /// that leaves this default is treated as a main instrument.
        /// </summary>
        [PersistOnlyAttribute]
        protected DeviceType m_DeviceType = DeviceType.MainInstrument;

        /// <summary>
        /// BaseInstrument checks Active to decide which devices are made ready and sent to idle.
        /// </summary>
        protected bool m_Active;
        [ParamAttribute]
        public virtual bool Active
        {
            get { return m_Active; }
            set { m_Active = value; }
        }
        [AccessOnlyAttribute]
        public virtual DeviceType Type
        {
            get { return m_DeviceType; }
        }

        [AccessOnlyAttribute]
        public virtual string Summary
        {
            get
            {
                // Each of the three summary getters overwrites the same field, so m_Summary holds
                // whichever summary was read most recently.
                m_Summary = createSummary();
                return m_Summary;
            }
        }
        /// <summary>
        /// Summary of last read or collection of data from device
        /// </summary>
        [AccessOnlyAttribute]
        public virtual string SummarySettings 
        { 
            get
            {
                m_Summary = createSettingsSummary();
                return m_Summary;
            }
        }

        [AccessOnlyAttribute]
        public virtual string SummaryReadings
        {
            get
            {
                m_Summary = createReadingsSummary();
                return m_Summary;
            }
        }

        public virtual object GetAttribute(int AttribID)
        {
            // Returns a boxed 0 for any AttribID.
            return 0;
        }
        public virtual object GetConfiguration()
        {
            return 1;
        }
        public virtual object GetCalibrationData()
        {
            return 1;
        }

        public virtual int SendToDevice(int WhatToSend)
        {
            return 1; //true - data sent successfully
        }

        public virtual int ReadSettingsFromDevice(int WhatToRead)
        {
            return 1;
        }

        public virtual bool CheckForDeviceReady(IInstrument Instrument)
        {
            return true;
        }

        public virtual int WaitForDeviceToBeReady(IInstrument Instrument)
        {
            // Uses the overload with UICanBeShown set to false, so derived classes only need to
            // override the two-argument version.
            return WaitForDeviceToBeReady(Instrument, false);
        }

        public virtual int WaitForDeviceToBeReady(IInstrument Instrument, bool UICanBeShown)
        {
            // BaseInstrument treats a nonzero result as ready and 0 as not ready, so this default
            // never holds up a run.
            return 1;
        }
        public virtual int GoToIdleMode()
        {
            return 1;
        }

        public virtual void Shutdown()
        {
        }

        public virtual IEditDeviceSettings GetDeviceUIControl()
        {
            return null;
        }

        public virtual object GetStatusInfo()
        {
            return 1;
        }

        public virtual void SetDefaults()
        {
            // specific to any instrument

        }

        public virtual int Reset()
        {
            return 1;
        }

        public event HardwareChangeHandler HardwareChange;
        protected virtual void RaiseHardwareChange(object sender, HardwareEventArgs hea)
        {
            // The delegate is copied to a local first, so a handler removed on another thread
            // cannot turn it null between the check and the calls.
            HardwareChangeHandler handler = HardwareChange;
            if (handler != null)
            {
                // Each subscriber is invoked separately and its exception is swallowed, so one
                // failing handler does not stop the others from being notified.
                foreach (Delegate d in handler.GetInvocationList())
                {
                    HardwareChangeHandler sch = d as HardwareChangeHandler;
                    try
                    {
                        sch(sender, hea);
                    }
                    catch(Exception)
                    {
                    }
                }
            }
        }
        protected virtual string createSummary()
        {
            // The two parts are joined with no separator, so with both default hooks the summary
            // is an empty string.
            return createSettingsSummary() + createReadingsSummary();
        }

        protected virtual string createSettingsSummary()
        {
            return "";
        }

        protected virtual string createReadingsSummary()
        {
            return "";
        }
    }
}
