using System;

namespace InstrumentInterface
{
    /// <summary>
    /// Immutable data for collect, progress and state-change events. Every field is set only in a
    /// constructor, and whatever a constructor omits stays null or 0.0.
    /// </summary>
    public class OperationEventArgs : EventArgs
    {
        private OperationEventType m_EventType;
        private double m_PercentDone;
        private Object m_OperationResult;
        private Object m_Errors;
        private String m_StatusDescription;

        public OperationEventType EventType
        {
            get { return this.m_EventType; }
        }

        /// <summary>
        /// Only as meaningful as the value the sender passed; values that are not given default to
        /// 0.0.
        /// </summary>
        public double PercentDone
        {
            get { return this.m_PercentDone; }
        }

        public Object OperationResult
        {
            get { return this.m_OperationResult; }
        }

        public Object Errors
        {
            get { return this.m_Errors; }
        }

        public String StatusDescription
        {
            get { return this.m_StatusDescription; }
        }

        /// <summary>
        /// Every constructor goes through this one method, so each field is set in exactly one
        /// place.
        /// </summary>
        private void doConstruct(OperationEventType eventType, double percentDone, Object operationResult, Object errors, String description)
        {
            this.m_EventType = eventType;
            this.m_PercentDone = percentDone;
            this.m_OperationResult = operationResult;
            this.m_Errors = errors;
            this.m_StatusDescription = description;
        }

        /// <summary>
        /// Private so that every instance has an event type set.
        /// </summary>
        private OperationEventArgs() { }

        public OperationEventArgs(OperationEventType eventType)
        {
            this.doConstruct(eventType, 0.0, null, null, null);
        }

        public OperationEventArgs(OperationEventType eventType, double percentDone)
        {
            this.doConstruct(eventType, percentDone, null, null, null);
        }

        /// <summary>
        /// Percent done is 0.0 here even when the result marks a finished operation.
        /// </summary>
        public OperationEventArgs(OperationEventType eventType, Object operationResult)
        {
            this.doConstruct(eventType, 0.0, operationResult, null, null);
        }

        public OperationEventArgs(OperationEventType eventType, double percentDone, Object operationResult)
        {
            this.doConstruct(eventType, percentDone, operationResult, null, null);
        }

        public OperationEventArgs(OperationEventType eventType, double percentDone, Object operationResult, Object errors)
        {
            this.doConstruct(eventType, percentDone, operationResult, errors, null);
        }

        /// <summary>
        /// Only this overload takes the percentage as a float. It is widened to double when stored,
        /// so a double argument cannot pick this overload without a cast.
        /// </summary>
        public OperationEventArgs(OperationEventType eventType, float percentDone, Object operationResult, Object errors, String description)
        {
            this.doConstruct(eventType, percentDone, operationResult, errors, description);
        }
    }

    // -------------------------------------------------------

    /// <summary>
    /// A class for sending events on configuration and control changes of an instrument or device.
    /// </summary>
    public class HardwareEventArgs : EventArgs
    {
        /// <summary>
        /// The fields below are set only through doConstruct and cannot change after construction.
        /// </summary>
        private HardwareChangeEventType m_EventType;
        private IDevice m_Device;
        private Object m_Errors;
        private String m_StatusDescription;
        private Object m_EventSpecificInfo;

        public HardwareChangeEventType EventType
        {
            get { return this.m_EventType; }            
        }

        public IDevice Device
        {
            get { return this.m_Device; }
        }

        public Object Errors
        {
            get { return this.m_Errors; }
        }

        public String StatusDescription
        {
            get { return this.m_StatusDescription; }
        }

        public Object EventSpecificInfo
        {
            get { return this.m_EventSpecificInfo; }
        }

        private void doConstruct(HardwareChangeEventType eventType, IDevice device, Object errors, String description, Object eventinfo)
        {
            this.m_EventType = eventType;
            this.m_Device = device;
            this.m_Errors = errors;
            this.m_StatusDescription = description;
            this.m_EventSpecificInfo = eventinfo;
        }

        /// <summary>
        /// Private so that every hardware event names its event type.
        /// </summary>
        private HardwareEventArgs() { } 
        /// called when true hardware event happened (like bench comm loop detected inserted/removed device)

        public HardwareEventArgs(HardwareChangeEventType eventType)
        {
            this.doConstruct(eventType, null, null, null, null);
        }

        /// <summary>
        /// called when bench driver states that he has detected a device on his own radar, this event occurs when and bench driver reports a new device, or sees a dead device etc.
        /// </summary>
        /// <param name="eventType"></param>
        /// <param name="device"></param>
        public HardwareEventArgs(HardwareChangeEventType eventType, IDevice device)
        {
            this.doConstruct(eventType, device, null, null, null);
        }

        /// <summary>
        /// called when bench driver states that he has detected a device on his own radar, this event occurs when and bench driver reports a new device, or sees a dead device etc. The EventSpecific parameter allows specific events to pass "any data" back to the subscriber.
        /// For example: user button pressed events.. []
        /// </summary>
        /// <param name="eventType"></param>
        /// <param name="device"></param>
        /// <param name="eventinfo"></param>
        public HardwareEventArgs(HardwareChangeEventType eventType, IDevice device, Object eventinfo)
        {
            this.doConstruct(eventType, device, null, null, eventinfo);
        }

        /// <summary>
        /// Event specific info stays null with this overload; use the five argument overload to
        /// pass both errors and extra data.
        /// </summary>
        public HardwareEventArgs(HardwareChangeEventType eventType, IDevice device, Object errors, String description)
        {
            this.doConstruct(eventType, device, errors, description, null);
        }

        public HardwareEventArgs(HardwareChangeEventType eventType, IDevice device, Object errors, String description, Object eventinfo)
        {
            this.doConstruct(eventType, device, errors, description, eventinfo);
        }
    }
}
