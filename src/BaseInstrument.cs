using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.ComponentModel;
using System.Threading;

using ParamObj;
using NorleriaDefines;

namespace InstrumentInterface
{
    /// <summary>
    /// Abstract base for an instrument that owns a set of named parameter objects (devices, the
    /// pipeline state) and runs an IPipeline either on the calling thread or on a worker thread.
    /// One mutex, m_Exclusive, serialises a pipeline run, the status monitor's polling and the
    /// Status check.
    /// </summary>
    public abstract class BaseInstrument : ParamObj.ParamObject, IInstrument, IDevice, IDeviceUIElements, IDoNotDeepCopy
    {
        /// <summary>
        /// where failure reasons go
        /// </summary>
        protected object m_CollectError;
        /// <summary>
        /// Starts as Error so that a run that never reaches Prepare reports failure. Start and
        /// SetDefaults both put it back to Error.
        /// </summary>
        protected OperationStatus m_CollectStatus = OperationStatus.Error;
        /// <summary>
        /// Start sets this to null once Prepare succeeds, and the completion event hands it out as
        /// the result. Until then it holds the boxed integer 0.
        /// </summary>
        protected object m_MostRecentPipelineResult = 0;

        protected double m_PercentComplete;

        private IPipeline m_Pipeline;
        /// <summary>
        /// Manual reset, so once Halt sets it, every later Halted check sees true until Start,
        /// SetDefaults or ResetHalt clears it.
        /// </summary>
        protected ManualResetEvent m_Halted = new ManualResetEvent(false);
        protected Dictionary<string, ParamObject> m_ParameterObjects;
        protected Dictionary<string, IPipeline> m_NamedPipelines;
        protected PipelineStatus m_TopPipelineStatus;
        /// <summary>
        /// Read by DoPipeline to decide whether it is running on a worker thread. Start sets it
        /// before raising BeginCollect so that a handler can still change it.
        /// </summary>
        protected bool m_IsAsyncCollect = true;
        protected object m_AppContext;
        /// <summary>
        /// 0 = not in use, if in use, a necessary identifier could be put in here.
        /// </summary>
        protected int m_InstrumentInUse;
        protected bool m_CommunicationError;
        private string LastOperationErrAddl = "";
        protected bool m_RunStatusMonitor;
        /// <summary>
        /// The name comes from the runtime type name, so every instance of the same derived class
        /// is built with the same name.
        /// </summary>
        protected MyMutex m_Exclusive;
        /// <summary>
        /// Milliseconds the status monitor sleeps between polls.
        /// </summary>
        protected int m_StatusCheckInterval = 500;

        /// <summary>
        /// This is used to marshal from the background thread
        /// back to the thread that created AsyncOperation.
        /// </summary>
        private AsyncOperation m_asyncOpStatusMonitor;

        /// <summary>
        /// This delegate handles on state change events in the worker thread and funnels the
        /// event into the Main thread context.
        /// </summary>
        SendOrPostCallback onStateChangeDelegate;

        /// <summary>
        /// This delegate handles Worker thread cleanup in the main context.
        /// </summary>
        SendOrPostCallback workerThreadCleanupDelegate;

        SendOrPostCallback onHardwareChangeDelegate;
        SendOrPostCallback statusMonitorThreadCleanupDelegate;

        /// <summary>
        /// For use with the Start method and the RaiseCollectComplete.
        /// The event handler is triggered via the RaiseCollectComplete method.
        /// </summary>
        protected delegate void WorkerThreadWrapper(SendOrPostCallback completionMethodDelegate);

        /// <summary>
        /// The two dictionaries and the state-change and cleanup callbacks are created here. The
        /// hardware callbacks are created only when InitStatusMonitor runs.
        /// </summary>
        public BaseInstrument()
            : base()
        {
            m_ParameterObjects = new Dictionary<string, ParamObject>();
            m_NamedPipelines = new Dictionary<string, IPipeline>();
            onStateChangeDelegate = new SendOrPostCallback(ReportStateChange);
            workerThreadCleanupDelegate = new SendOrPostCallback(WorkerThreadCleanup);
            string classname = this.GetType().ToString();
            // The mutex exists from construction, so Status and Start can use it before any
            // pipeline is set.
            m_Exclusive = new MyMutex(classname);
        }

        /// <summary>
        /// allows for a delay in hardware checking to save bandwidth
        /// </summary>
        protected virtual void InitStatusMonitor()
        {
            // A non-null operation marks the monitor as started, so a second call does not start a
            // second polling thread.
            if (m_asyncOpStatusMonitor != null)
            {
                // it's already running
                return;
            }
            // This delegate handles status monitor thread cleanup in the main context.
            statusMonitorThreadCleanupDelegate = new SendOrPostCallback(statusMonitorThreadCleanup);
            onHardwareChangeDelegate = new SendOrPostCallback(RaiseHardwareEvents);
            // Create the operation.  
            Guid g = System.Guid.NewGuid();

            // Created on the calling thread, so hardware events posted through it run in that
            // thread's synchronization context.
            m_asyncOpStatusMonitor = AsyncOperationManager.CreateOperation(g);
            m_RunStatusMonitor = true;
            Thread t = new Thread(new ParameterizedThreadStart(StatusMonitor));
            // StatusMonitor ignores its argument. Nothing ever stops the thread except Shutdown
            // clearing m_RunStatusMonitor, which ends the loop after its current pass.
            t.Start(workerThreadCleanupDelegate);
        }

        /// <summary>
        /// used to compile and return a status (device ready, busy, comm. error)   
        /// </summary>
        public virtual InstrumentStatus Status
        {
            // May block for up to 100 ms while it tries the mutex. If a run is in progress or the
            // monitor is holding the mutex, the result is Busy.
            get
            {
                InstrumentStatus returnStatus = InstrumentStatus.Ready;
                if (m_CommunicationError)
                {
                    returnStatus = InstrumentStatus.CommunicationError;
                }
                // if we can grab the mutex, device is ready, otherwise busy
                else if (m_Exclusive.WaitOne(100, false))
                {
                    // The probe only tests whether the mutex is free, so it gives it straight
                    // back.
                    m_Exclusive.ReleaseMutex();
                }
                else
                {
                    returnStatus = InstrumentStatus.Busy;
                }
                return returnStatus;
            }
        }

        /// <summary>
        /// The status of the collection from the last operation, this is phrased as a 
        /// pass/fail system... 
        /// </summary>
        public OperationStatus LastOperationStatus
        {
            get { return m_CollectStatus; }
            set { m_CollectStatus = value; }
        }

        /// <summary>
        /// this is any objected returned as the collection is taken place,  
        /// depending on the collection type this object could be simple or complex
        /// </summary>
        public object LastOperationError
        {
            get { return m_CollectError; }
            set { m_CollectError = value; }
        }

        /// <summary>
        /// percentage of completion as the collect state moves along...
        /// </summary>
        public double PercentComplete
        {
            get { return m_PercentComplete; }
            set { m_PercentComplete = value; }
        }

        public object MostRecentPipelineResult
        {
            get { return m_MostRecentPipelineResult; }
            set { m_MostRecentPipelineResult = value; }
        }

        /// <summary>
        /// Pipline of stages to be controlled by state
        /// </summary>
        public IPipeline Pipeline
        {
            get { return m_Pipeline; }
            // The handler is moved from the old pipeline to the new one, so a replaced pipeline no
            // longer raises state changes through this instrument.
            set
            {
                // detach the old event
                if (m_Pipeline != null)
                    m_Pipeline.StateChange -= new HasChangedHandler(OnStateChange);
                // we must hold this comand to run the pipeline and change the state
                m_Pipeline = value;
                // attach the new event
                if (m_Pipeline != null)
                    m_Pipeline.StateChange += new HasChangedHandler(OnStateChange);
            }
        }

        /// <summary>
        /// Public access to the generic list of Collections which are available to be used within a Pipeline
        /// </summary>
        public ReadOnlyCollectionOfParamObjs ParameterObjects
        {
            // A new wrapper is built on every read. It wraps the live dictionary, so later adds
            // and removes show through it.
            get { return new ReadOnlyCollectionOfParamObjs(m_ParameterObjects); }
        }

        /// <summary>
        /// Checks to see if the halt flag is set, which indicates that the pipeline is exiting and cleaning up operations
        /// </summary>
        public virtual bool Halted
        {
            get { return m_Halted.WaitOne(0, false); }
        }

        public virtual bool WaitHalt(int timeout)
        {
            return m_Halted.WaitOne(timeout, false);
        }
        public void ResetHalt()
        {
            m_Halted.Reset();
        }

        /// <summary>
        /// Gets or sets the top level status for the "current" instrument
        /// </summary>
        public PipelineStatus TopPipelineStatus
        {
            get { return m_TopPipelineStatus; }
            set { m_TopPipelineStatus = value; }
        }

        /// <summary>
        /// Context used to raise an event in the UI to support collections
        /// </summary>
        public object AppContext
        {
            get { return m_AppContext; }
        }

        #region Parameter Object access

        /// <summary>
        /// Add a parameter object to the list of those that are available 
        /// </summary>
        /// <param name="POName"></param>
        /// <param name="PO"></param>
        public bool AddParameterObject(string POName, ParamObject PO)
        {
            bool retVal = false;
            try
            {
                // Whatever stands under the name is detached first, so no object is subscribed
                // twice or after it is replaced.
                RemoveParameterObject(POName);
                // A device's hardware changes are re-raised as this instrument's HardwareChange.
                if (PO != null && PO is IDevice)
                {
                    (PO as IDevice).HardwareChange += new HardwareChangeHandler(iDev_HardwareChange);
                }
                // Keys are lower-cased, so lookups ignore case. An existing key is replaced.
                string key = POName.ToLowerInvariant();
                m_ParameterObjects[key] = PO;
                retVal = true;
            }
            catch
            {
            }
            return retVal;
        }

        private void iDev_HardwareChange(object sender, HardwareEventArgs change)
        {
            RaiseHardwareEvents(change);
        }

        public bool RemoveParameterObject(string POName)
        {
            bool retVal = false;
            try
            {
                string key = POName.ToLowerInvariant();
                ParamObject PO = null;
                m_ParameterObjects.TryGetValue(key, out PO);
                // The removed object's handler is detached, so it no longer forwards hardware
                // changes. A missing key still returns true.
                m_ParameterObjects.Remove(key);
                if (PO != null && PO is IDevice)
                {
                    (PO as IDevice).HardwareChange -= new HardwareChangeHandler(iDev_HardwareChange);
                }
                retVal = true;
            }
            catch
            {
            }
            return retVal;
        }

        public ParamObject GetParameterObject(string POName)
        {
            ParamObject PO = null;
            // A null name throws here. An unknown name returns null.
            string key = POName.ToLowerInvariant();
            m_ParameterObjects.TryGetValue(key, out PO);
            return PO;
        }

        #endregion

        #region Interact with device

        public void SetDefaults()
        {
            m_CollectStatus = OperationStatus.Error;
            m_PercentComplete = 0.0;
            m_Halted.Reset();
        }

        /// <summary>
        /// Interrupt processing of Collect - if the device is busy, this allows the user
        /// to stop the collect the next time the collection or carousel step complete.
        /// It can't stop the carousel from changing. Some instruments may not be able to respond to this.
        /// </summary>
        public virtual void Halt()
        {
            // Only sets a request. Stages see it through Halted between steps, and
            // RaiseCollectComplete reports the run as a user cancel.
            m_Halted.Set();
            m_CollectStatus = OperationStatus.UserCanceledCollect;
        }

        public virtual ICreateAble GetDataFactory()
        {
            return null;
        }

        /// <summary>
        /// A template that implements ICreateAble gives a fresh copy on every call, so callers do
        /// not share its run state. Any other pipeline is returned as the same stored instance.
        /// </summary>
        public virtual IPipeline GetNamedPipeline(string PipelineName)
        {
            IPipeline pipeline = null;
            string key = PipelineName.ToLowerInvariant();
            m_NamedPipelines.TryGetValue(key, out pipeline);

            IPipeline retPipeline = null;
            if (pipeline != null)
            {
                if (pipeline is ICreateAble)
                {
                    retPipeline = (IPipeline)(pipeline as ICreateAble).CreateNewObject();
                }
                else
                {
                    retPipeline = pipeline;
                }
            }

            return retPipeline;
        }
        /// <summary>
        /// Removes any entry with the same case-folded key first, so a null pipeline just removes
        /// the name and returns false.
        /// </summary>
        public virtual bool AddNamedPipeline(string PipelineName, IPipeline cloneablePipeline)
        {
            IPipeline pipeline = null;
            string key = PipelineName.ToLowerInvariant();
            m_NamedPipelines.TryGetValue(key, out pipeline);
            bool success = false;
            if (pipeline != null)
            {
                m_NamedPipelines.Remove(key);
            }
            if (cloneablePipeline != null)
            {
                m_NamedPipelines.Add(key, cloneablePipeline);
                success = true;
            }
            return success;
        }

        #region collections

        /// <summary>
        /// DoAsyncOperation designes whether the collection process (or calibration) will be an 
        /// asynchronous operation (background thread). 
        /// The instrument does not handle printing the report and checking if the plot is completed.
        /// This will be handled by the client. 
        /// The plot is assumed completed if the status is returned as OperationStatus.Success and 
        /// OperationEventType is Completion
        /// When asynchronous, the user must refresh the screen by using 
        /// the TimeTick to call Application.DoEvents.
        /// </summary>
        /// <param name="DoAsyncOperation"></param>
        public virtual bool Start(bool DoAsyncOperation)
        {
            // Must leave with the mutex held only if a worker thread was started. Every other
            // path, including the synchronous DoPipeline path, releases it before returning.
            // if we have already detected a comm error, don't do it again!
            if (Status == InstrumentStatus.CommunicationError)
            {
                m_CollectStatus = OperationStatus.Error;
                return false;
            }
            // verify that the instrument is available
            else if (!m_Exclusive.WaitOne(2500, false))
            {
                // A refused start leaves the status, error and events to the run that holds the
                // instrument, and only returns false.
                return false;
            }
            bool ries = true;
            try
            {
                LastOperationErrAddl = "";
                m_CollectStatus = OperationStatus.Error;
                m_Halted.Reset();
                // cannot use member variable because the operation is launched and then this call returns.
                // so it would be set back to async before Collect is called.

                // this is checked in DoPipeline
                // must be set before OnBeginCollection because that method may change the value.
                m_IsAsyncCollect = DoAsyncOperation;
                if (BeginCollect != null)
                {
                    OperationEventArgs oebc = new OperationEventArgs(OperationEventType.Started);
                    // Invoked synchronously. A handler that throws is caught below, which releases
                    // the mutex and reports an Error completion.
                    BeginCollect.DynamicInvoke(this, oebc);
                }

                bool bPrep = false;
                if (Pipeline != null)
                {
                    // With no pipeline, bPrep stays false and the run is refused as Error.
                    bPrep = Pipeline.Prepare(this);
                }
                if (bPrep)
                {
                    LastOperationStatus = OperationStatus.Success;
                    // The boxed 0 means no error. RaiseCollectComplete passes it on in the
                    // completion args.
                    LastOperationError = 0; // no status object = no errors
                    m_MostRecentPipelineResult = null;
                    // Do this operation in a different thread so it doesn't block the UI!

                    // create the state record to be passed into the pipeline.
                    BaseCollectState state0 = GetParameterObject("PipelineState") as BaseCollectState;
                    // this is set in PrepareDirect and we would overwrite the pipline we want to run.
                    if (Pipeline != null)
                        state0.Pipeline = Pipeline;

                    if (DoAsyncOperation)
                    {
                        if (state0 != null)
                        {
                            // Captures the calling thread's synchronization context, so state
                            // changes and completion raised on the worker thread are posted back
                            // to this thread.
                            state0.asyncOp = AsyncOperationManager.CreateOperation(state0.requestID);
                        }
                        Thread t = new Thread(new ParameterizedThreadStart(DoPipeline));
                        // The cleanup delegate is passed to DoPipeline, which calls it at the end.
                        // It posts RaiseCollectComplete through the async operation, and the mutex
                        // is released on the worker thread.
                        t.Start(workerThreadCleanupDelegate);
                        // we don't wait for this to complete.
                    }
                    else
                    {
                        if (state0 != null)
                        {
                            // A null asyncOp makes OnStateChange raise events directly on this
                            // thread.
                            state0.asyncOp = null;
                        }
                        // DoPipeline releases the mutex in its finally, so this path must not
                        // release it again.
                        DoPipeline(null);
                        if (LastOperationStatus != OperationStatus.Success)
                        {
                            ries = false;
                        }
                        RaiseCollectComplete(null);
                    }
                }
                else
                {
                    m_CollectStatus = OperationStatus.Error;
                    RaiseCollectComplete(null);
                    ries = false;
                    // because OnComplete didn't launch a thread.
                    m_Exclusive.ReleaseMutex();
                }

            }
            catch (Exception except)
            {
                ries = false;
                m_CollectStatus = OperationStatus.Error;
                LastOperationError = except.Message;
                LastOperationErrAddl = except.ToString();
                // release it if it "raises" an exception before a thread is launched.
                m_Exclusive.ReleaseMutex(); 
                RaiseCollectComplete(null); 
            }
            return ries;
        }

        #region asynch helpers

        /// <summary>
        /// Cleanup for thread started in Start...
        /// this would be the collection pipeline, once it completes, it triggers this event handler which
        /// puts the cleanup back into the UI's context
        /// </summary>
        /// <param name="state"></param>
        private void WorkerThreadCleanup(object state)
        {
            // Finish the asynchronous operation  
            AsyncOperation asyncOp = (state as BaseCollectState).asyncOp;
            try
            {
                // Sends RaiseCollectComplete to the thread that started the run. The empty catch
                // also swallows a missing state or a completion posted twice.
                asyncOp.PostOperationCompleted(new SendOrPostCallback(RaiseCollectComplete), state);
            }
            catch (Exception)
            {
            }
        }

        protected void statusMonitorThreadCleanup(object state)
        {
        }

        /// <summary>
        /// the cleanupMethod passed to the postOperationCompleted method must 
        /// always be run in the context of the UI thread.
        /// We've marshalled this through the AsyncOperation passed in the WorkThreadCleanup, so
        /// this is run on the UI Thread using the AsyncOperation Mgr...
        /// </summary>
        /// <param name="state"></param>
        private void RaiseCollectComplete(object state)
        {
            // Copied to a local so that unsubscribing during the call cannot null the event after
            // the check.
            CompleteHandler handler = CompleteCollect;
            if (handler != null)
            {
                OperationEventArgs oeca;
                if (m_CollectStatus == OperationStatus.Success)
                {
                    oeca = new OperationEventArgs(
                                OperationEventType.Completion, 100.0,
                                m_MostRecentPipelineResult, m_CollectStatus);
                }
                else if (m_CollectStatus == OperationStatus.Error)
                {
                    oeca = new OperationEventArgs(
                                OperationEventType.Error, (float)100.0,
                                m_MostRecentPipelineResult, LastOperationError, LastOperationErrAddl);
                }
                else if (m_CollectStatus == OperationStatus.Failed)
                {
                    oeca = new OperationEventArgs(
                                OperationEventType.Abort, (float)100.0,
                                m_MostRecentPipelineResult, LastOperationError, LastOperationErrAddl);
                }
                else if (m_CollectStatus == OperationStatus.UserCanceledCollect)
                {
                    // A cancelled run always reports this text as its additional detail, replacing
                    // whatever an exception left there.
                    LastOperationErrAddl = "User canceled operation";
                    oeca = new OperationEventArgs(
                                OperationEventType.Abort, (float)100.0,
                                m_MostRecentPipelineResult, LastOperationError, LastOperationErrAddl);
                }
                else
                {
                    // Any other status, such as Warning, is reported as a Completion and still
                    // carries the error object.
                    oeca = new OperationEventArgs(
                                OperationEventType.Completion, 100.0,
                                m_MostRecentPipelineResult, LastOperationError);
                }
                // Each subscriber is called on its own, so one handler throwing does not stop the
                // rest.
                foreach (Delegate d in handler.GetInvocationList())
                {
                    CompleteHandler ch = d as CompleteHandler;
                    try
                    {
                        ch(this, oeca);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
        #endregion
        #endregion
        #endregion

        #region events
        /// <summary>
        /// Setup the event(s) used for communication here:
        /// State Change event - used when moving to differnt states
        /// </summary>
        public event BeginHandler BeginCollect;
        public event CompleteHandler CompleteCollect;

        public event HasChangedHandler StateChange;

        public event HardwareChangeHandler HardwareChange;
        /// <summary>
        /// Method to raise the object's Changed Event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="oea"></param>
        protected virtual void RaiseStateChange(object sender, OperationEventArgs oea)
        {

            // Same per-subscriber isolation as completion: handlers that throw are ignored.
            HasChangedHandler handler = StateChange;
            if (handler != null)
            {
                foreach (Delegate d in handler.GetInvocationList())
                {
                    HasChangedHandler sch = d as HasChangedHandler;
                    try
                    {
                        sch(sender, oea);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// This method is invoked via the AsyncOperation object,  
        /// so it is guaranteed to run on the main UI thread.
        /// </summary>
        /// <param name="state"></param>
        private void ReportStateChange(object state)
        {
            OperationEventArgs change = state as OperationEventArgs;
            RaiseStateChange(this, change);
        }

        protected void ReportHardwareChange(object state)
        {
            HardwareEventArgs change = state as HardwareEventArgs;
            // Only valid after InitStatusMonitor. Before that, m_asyncOpStatusMonitor is null and
            // this throws.
            m_asyncOpStatusMonitor.Post(onHardwareChangeDelegate, change);
        }

        /// <summary>
        /// Method to respond to measurement complete event.
        /// 
        /// There are 2 different ways to handle this depending on whether the pipeline stage event
        /// is raised in a worker thread (case of asynchronous collection) or main thread (case of synchronous)
        /// Here is the case of a background thread:
        /// m_state0 is passed to PrepareAsychOperation, and it's SynchronizationContext is used to 
        /// marshal the event execution back onto the worker thread.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void OnStateChange(object sender, OperationEventArgs e)
        {
            // Uses the asyncOp that Start stored on the shared state. If it is set, the event is
            // posted to the starting thread; if not, it runs on the current thread.
            BaseCollectState state0 = GetParameterObject("PipelineState") as BaseCollectState;
            if (state0 != null && state0.asyncOp != null)
            {
                // Invoke the event handler on the thread where the event handler was instantiated
                state0.asyncOp.Post(onStateChangeDelegate, e);
            }
            else
            {
                RaiseStateChange(this, e);
            }
        }

        #endregion

        #region IDevice functions

        /// <summary>
        /// The device under the key "bench" is the one the identity and attribute members forward
        /// to.
        /// </summary>
        private IDevice getBench()
        {
            IDevice device = null;
            ParamObject o = null;
            if (this.m_ParameterObjects != null && m_ParameterObjects.Count > 0)
                m_ParameterObjects.TryGetValue("bench", out o);
            if (o != null && o is IDevice)
                device = o as IDevice;
            return device;
        }
        /// <summary>
        /// device connected to the control PC (e.g. serial number and device description)
        /// for instruments, this is usually the analytical gas source, e.g. the FID.
        /// </summary>
        /// 
        public string SerialNumber
        {
            get
            {
                // With no bench device, the identity properties return "unknown" rather than null.
                string retVal = "unknown";
                IDevice bench = getBench();
                if (bench != null)
                {
                    retVal = bench.SerialNumber;
                }
                return retVal;
            }
        }
        /// <summary>
        /// device connected to the control PC (e.g. serial number and device description)
        /// for instruments, this is usually the analytical gas source, e.g. the FID.
        /// </summary>
        public string Name
        {
            get
            {
                string retVal = "unknown";
                IDevice bench = getBench();
                if (bench != null)
                {
                    retVal = bench.Name;
                }
                return retVal;
            }
        }
        /// <summary>
        /// device connected to the control PC (e.g. serial number and device description)
        /// for instruments, this is usually the analytical gas source, e.g. the FID.
        /// </summary>
        public string ModelNumber
        {
            get
            {
                string retVal = "unknown";
                IDevice bench = getBench();
                if (bench != null)
                {
                    retVal = bench.ModelNumber;
                }
                return retVal;
            }
        }
        /// <summary>
        /// device connected to the control PC (e.g. serial number and device description)
        /// for instruments, this is usually the analytical gas source, e.g. the FID.
        /// </summary>
        public string FirmwareVersion
        {
            get
            {
                string retVal = "unknown";
                IDevice bench = getBench();
                if (bench != null)
                {
                    retVal = bench.FirmwareVersion;
                }
                return retVal;
            }
        }

        /// <summary>
        /// Summary of last read or collection of data from device
        /// </summary>
        public string Summary { get { return createSummary(); } }

        /// <summary>
        /// Summary of last read or collection of data from device
        /// </summary>
        [NorleriaDefines.AccessOnlyAttribute]
        public virtual string SummarySettings { get { return createSummary(); } }

        [NorleriaDefines.AccessOnlyAttribute]
        public virtual string SummaryReadings { get { return createSummary(); } }

        /// <summary>
        /// device connected to the control PC, returns the state of the device
        /// </summary>
        /// <param name="AttribID"></param>
        public virtual object GetAttribute(int AttribID)
        {
            object ret = null;
            IDevice bench = getBench();
            if (bench != null)
            {
                ret = bench.GetAttribute(AttribID);
            }
            return ret;
        }

        /// <summary>
        /// IDevice.GetConfiguration - retrieve the configuration for the instrument
        /// </summary>
        /// <returns></returns>
        public virtual object GetConfiguration()
        {
            object ret = null;
            IDevice bench = getBench();
            if (bench != null)
            {
                ret = bench.GetConfiguration();
            }
            return ret;
        }

        /// <summary>
        /// whatever calibration data you are controling... e.g. the calibrator that uses the serial port 
        /// for comm sets this object to a string... another device could be the FID ASet object.
        /// </summary>
        public virtual object GetCalibrationData()
        {
            object ret = null;
            IDevice bench = getBench();
            if (bench != null)
            {
                ret = bench.GetCalibrationData();
            }
            return ret;
        }

        /// <summary>
        /// Sending the setup information is something necessary for a protocol based connection to
        /// the serial port (instrument).
        ///
        ///  ENDLine detection provide a set of addition commands and IDevice's which support them
        ///  will respond to them.
        /// </summary>
        /// <param name="WhatToSend"></param>
        public virtual int SendToDevice(int WhatToSend)
        {
            int ret = 0;
            IDevice bench = getBench();
            if (bench != null)
            {
                ret = bench.SendToDevice(WhatToSend);
            }
            return ret;
        }

        /// <summary>
        /// The setup is stored in the ctrl. program and should never have to be read unless
        /// we are checking the existing system setup.
        ///
        /// ENDLine detection provides a mechanism to test the existance of ENDLine and EOR.
    
    ///  IDevice's which support this new scheme will response to:
    /// SENDREADMODE, SENDDETECTORENDLINE, SENDVALVEENDLINE, SENDWORKSCHEDULER,
    /// SENDATTRIBUTES.
    /// </summary>
    /// <param name="WhatToRead"></param>
        public virtual int ReadSettingsFromDevice(int WhatToRead)
        {
            int ret = 0;
            IDevice bench = getBench();
            if (bench != null)
            {
                ret = bench.ReadSettingsFromDevice(WhatToRead);
            }
            return ret;
        }

        /// <summary>
        /// called by the pipeline to see if after I call GoToIdleMode, it really goes to idle...
        /// this is essentially a test that happens after idle to see if we're really there.
        /// </summary>
        /// calls device.CheckForReady on each device in the parameter object list
        /// <returns>true if the active devices are ready, false if one is not ready</returns>
        public virtual bool CheckForDeviceReady(IInstrument Instrument)
        {
            bool ret = true;
            // look through the parameter objects in Parameter Object
            foreach (KeyValuePair<string, ParamObject> kv in this.ParameterObjects)
            {
                if (kv.Value is IDevice)
                {
                    IDevice gd = kv.Value as IDevice;
                    // Inactive devices are skipped, but ret still holds the last active result.
                    // The loop stops at the first device that is not ready and records its name in
                    // LastOperationError.
                    if (gd.Active)
                        ret = gd.CheckForDeviceReady(Instrument);
                    if (ret != true)
                    {
                        LastOperationError = gd.Name + " not ready";
                        break;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Called by the pipeline to wait for the instrument hardware to be ready for movement...
        /// </summary>
        /// <returns>nonzero if device ready, 0 if not ready</returns>
        public virtual int WaitForDeviceToBeReady(IInstrument Instrument)
        {
            return WaitForDeviceToBeReady(Instrument, false);
        }


        /// <summary>
        /// Waits for each active device in the parameter object list to be ready.
        /// </summary>
        /// <returns>nonzero if device ready, 0 if not ready</returns>
        public virtual int WaitForDeviceToBeReady(IInstrument Instrument, bool UICanBeShown)
        {
            // Starts at -1, which stays when no device is active; otherwise it holds the last
            // active device's answer.
            int ret = -1;
            // look through the parameter objects in Parameter Object
            foreach (KeyValuePair<string, ParamObject> kv in this.ParameterObjects)
            {
                if (kv.Value is IDevice)
                {
                    IDevice gd = kv.Value as IDevice;
                    if (gd.Active)
                        ret = gd.WaitForDeviceToBeReady(Instrument, UICanBeShown);
                    // Stops at the first zero so later devices are not asked to wait.
                    if (ret == 0)
                        break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Called by the pipeline to send the devices to an idle state
        /// </summary>
        /// Calls device.GoToIdleMode on each device in the parameter object list.
        /// <returns></returns>
        public virtual int GoToIdleMode()
        {
            // Results are ORed, so it is nonzero if any active device returns nonzero.
            int ret = 0;
            // set each device to be idle (the final "command" from pipeline)
            foreach (KeyValuePair<string, ParamObject> kv in this.ParameterObjects)
            {
                if (kv.Value is IDevice)
                {
                    IDevice gd = kv.Value as IDevice;
                    if (gd.Active)
                        ret |= gd.GoToIdleMode();  // monitor for errors on return
                }
            }
            return ret;
        }
        public virtual void Shutdown()
        {
            // Lets the monitor thread leave its loop after its current sleep and poll.
            m_RunStatusMonitor = false;
            // look through the parameter objects in Parameter Object
            foreach (KeyValuePair<string, ParamObject> kv in this.ParameterObjects)
            {
                if (kv.Value is IDevice)
                {
                    (kv.Value as IDevice).Shutdown();
                }
            }
        }

        public virtual int Reset()
        {
            // Throws if no "bench" entry exists, unlike the identity members, which fall back.
            return (m_ParameterObjects["bench"] as IDevice).Reset();
        }
        public virtual object GetStatusInfo()
        {
            return (m_ParameterObjects["bench"] as IDevice).GetStatusInfo();
        }

        public virtual IEditDeviceSettings GetDeviceUIControl()
        {
            return null;
        }

        public virtual IEditMeasureSettings GetSettingsEditor(int TypeOfEditorHint)
        {
            return null;
        }

        public virtual void AppendInstrSettingsForReports(object idv)
        {
            // do nothing
        }

        public virtual object GetPseudoDataVector()
        {
            return null;
        }

        public DeviceType Type { get { return DeviceType.MainInstrument; } }
        public bool Active
        {
            get { return (m_ParameterObjects["bench"] as IDevice).Active; }
            set { (m_ParameterObjects["bench"] as IDevice).Active = value; }
        }

        public virtual object GetImage(int ImageID)
        {
            object ret = null;
            // An active sample handler is tried first. The active main-instrument device is used
            // only when the handler gives null.
            IDevice sh = findActiveDevice(DeviceType.SampleHandler);
            if (sh != null && sh is IDeviceUIElements)
            {
                ret = (sh as IDeviceUIElements).GetImage(ImageID);
            }

            if (ret == null)
            {
                IDevice bench = findActiveDevice(DeviceType.MainInstrument);
                if (bench != null && bench is IDeviceUIElements)
                {
                    ret = (bench as IDeviceUIElements).GetImage(ImageID);
                }
            }

            return ret;
        }
        public virtual string GetString(int StringID)
        {
            string ret = null; 
            IDevice sh = findActiveDevice(DeviceType.SampleHandler);
            if (sh != null && sh is IDeviceUIElements)
            {
                ret = (sh as IDeviceUIElements).GetString(StringID);
            }
            if (ret == null)
            {
                IDevice bench = findActiveDevice(DeviceType.MainInstrument);
                if (bench != null && bench is IDeviceUIElements)
                {
                    ret = (bench as IDeviceUIElements).GetString(StringID);
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns the first match in dictionary order, which is not guaranteed when several active
        /// devices share a type.
        /// </summary>
        private IDevice findActiveDevice(DeviceType devType)
        {
            IDevice device = null;

            // look through the parameter objects in Parameter Object
            foreach (KeyValuePair<string, ParamObject> kv in this.ParameterObjects)
            {
                if (kv.Value is IDevice)
                {
                    IDevice gd = kv.Value as IDevice;
                    if (gd.Type == devType && gd.Active)
                    {
                        device = gd;
                        break;
                    }
                }
            }
            return device;
        }
        #endregion

        #region helpers

        /// <summary>
        /// DoAsychOperation is set by the Start method.
        /// the global flag must be set according to the way a method is being called.
        /// The Start method for co2 calls this method either directly (on the app thread)
        /// or as the worker thread method.
        /// This gets checked DoPipeline which then is called in Start.
        /// 
        /// if you don't want to do it async, then you need to call DoPipeline
        /// directly, not via "Start"
        /// </summary>
        /// <param name="completionMethodObject"></param>
        private void DoPipeline(object completionMethodObject)
        {
            // Only on a worker thread: the UI culture is copied from the thread's culture so that
            // resources load in the same language.
            if (m_IsAsyncCollect)
            {
                Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
            }
            SendOrPostCallback completionMethodDelegate = completionMethodObject as SendOrPostCallback;
            BaseCollectState state0 = GetParameterObject("PipelineState") as BaseCollectState;
            try
            {
                if (state0 != null && state0.Pipeline != null)
                {
                    // A zero result counts as a user cancel and the pipeline is not run.
                    if (WaitForDeviceToBeReady(this as IInstrument) != 0)
                    {
                        // The Execute result is ignored, so the outcome comes from
                        // LastOperationStatus, which the stages set.
                        state0.Pipeline.Execute(this);
                        // now set it back to idle
                        GoToIdleMode();
                    }
                    else
                    {
                        m_CollectStatus = OperationStatus.UserCanceledCollect;
                    }

                    if (completionMethodDelegate != null)
                    {
                        // Null on the synchronous path, where Start raises completion itself.
                        completionMethodDelegate(state0);
                    }
                }
            }
            catch (Exception except)
            {
                // A failing device or stage ends the run as Error here, on whichever thread ran
                // it, so Start never sees it after the mutex is released, and a worker thread
                // still posts its completion.
                m_CollectStatus = OperationStatus.Error;
                LastOperationError = except.Message;
                LastOperationErrAddl = except.ToString();
                if (completionMethodDelegate != null)
                {
                    completionMethodDelegate(state0);
                }
            }
            finally
            {
                // Releases the mutex Start acquired, on whichever thread ran the pipeline. This
                // also happens if the state or pipeline is missing.
                m_Exclusive.ReleaseMutex();
            }
        }


        /// <summary>
        /// Hook up the EndInvoke method to be called when the 
        /// asynchronous operation completes.
        /// This is an asynchronous delegate 
        /// </summary>
        /// <param name="result"></param>
        private void CallEndInvokeBeginCollect(IAsyncResult result)
        {
            BeginHandler target = result.AsyncState as BeginHandler;
            if (target != null)
            {
                target.EndInvoke(result);
            }
        }

        protected virtual string createSummary()
        {
            StringBuilder sb = new StringBuilder();
            // Each identity property is read twice, and each read repeats the "bench" lookup.
            if (Name != null && Name.Length > 0)
            {
                sb.Append(Name);
            }
            if (ModelNumber != null && ModelNumber.Length > 0)
            {
                sb.Append(" ");
                sb.Append(ModelNumber);
            }
            if (SerialNumber != null && SerialNumber.Length > 0)
            {
                sb.Append(" ");
                sb.Append(SerialNumber);
            }
            foreach (KeyValuePair<string, ParamObject> kv in this.ParameterObjects)
            {
                if (kv.Value is IDevice)
                {
                    // One line per device after the instrument header, in dictionary order.
                    sb.AppendLine();
                    IDevice gd = kv.Value as IDevice;
                    sb.Append(gd.Summary);
                }
            }
            return sb.ToString();
        }

        protected virtual void RaiseHardwareEvents(object change)
        {
            HardwareEventArgs hea = change as HardwareEventArgs;
            HardwareChangeHandler handler = HardwareChange;
            if (handler != null)
            {
                foreach (Delegate d in handler.GetInvocationList())
                {
                    HardwareChangeHandler hch = d as HardwareChangeHandler;
                    try
                    {
                        hch(this, hea);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        private void StatusMonitor(object completionMethodObject)
        {
            bool lastCheck = true;
            // Sets the monitor thread's UI culture from the current culture.
            Thread.CurrentThread.CurrentUICulture = CultureInfo.CurrentCulture;
            do
            {
                // The first poll happens only after one full interval.
                System.Threading.Thread.Sleep(m_StatusCheckInterval);
                HardwareChangeEventType hct = HardwareChangeEventType.DeviceNotReady;
                // Events fire only on a transition. Busy when the mutex is first lost, Available
                // when it comes back, and DeviceNotReady means nothing is raised.
                bool check = m_Exclusive.WaitOne(100, false);
                if (check)
                {
                    if (!lastCheck)
                        hct = HardwareChangeEventType.DeviceAvailable;
                    try
                    {
                        // Runs while holding the mutex, so it never overlaps a pipeline run.
                        StatusCheck();
                    }
                    catch (Exception)
                    {
                        // A failing hardware query must not end the monitor's thread.
                    }
                    finally
                    {
                        m_Exclusive.ReleaseMutex();
                    }
                }
                else if (lastCheck)
                {
                    hct = HardwareChangeEventType.DeviceBusy;
                }
                if (hct != HardwareChangeEventType.DeviceNotReady)
                {
                    HardwareEventArgs hea = new HardwareEventArgs(hct, this);
                    // Posted through m_asyncOpStatusMonitor to the thread that started the monitor.
                    ReportHardwareChange(hea);
                }
                lastCheck = check;

            } while (m_RunStatusMonitor);
        }


        /// <summary>
        /// Does nothing here. A derived class queries its hardware here, and the caller already
        /// holds m_Exclusive.
        /// </summary>
        protected virtual void StatusCheck()
        {
            // in a derived class, should be overridden
            // called from within the status monitor after m_Exclusive object is acquired.
            // use this to implement whatever framework specific querying of the instrument is necessary.
            return;
        }

        #endregion
    }
}
