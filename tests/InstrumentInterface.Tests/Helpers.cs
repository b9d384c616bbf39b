/*
 * Test doubles for the InstrumentInterface tests: a device, instrument, pipeline and stage whose
 * answers are set through public fields and which count the calls that reach them, plus
 * QueueContext and Recorder for events. QueueContext installs itself as the current
 * synchronization context when built and restores the previous one on Dispose, so a test wraps a
 * run in using and drains the posted callbacks on its own thread. Recorder subscribes to four
 * instrument events and, for each except BeginCollect, also records the thread the handler ran on,
 * which lets tests check where events were delivered.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using ParamObj;

namespace InstrumentInterface.Tests
{
    /// <summary>
    /// A device whose answers the test sets; it counts the calls that reach it.
    /// </summary>
    public class TestDevice : BaseDevice, IDeviceUIElements
    {
        /// <summary>
        /// Answer to CheckForDeviceReady.
        /// </summary>
        public bool Ready = true;
        /// <summary>
        /// Answer to WaitForDeviceToBeReady; the instrument reads 0 as not ready and any other
        /// value as ready.
        /// </summary>
        public int WaitAnswer = 1;
        /// <summary>
        /// Call counters that tests read after a run.
        /// </summary>
        public int WaitCalls;
        public int IdleCalls;
        public int ShutdownCalls;
        public string Settings = "";
        public string Readings = "";
        /// <summary>
        /// Returned by GetString and GetImage whatever id is asked; null lets the instrument look
        /// to another device.
        /// </summary>
        public string Text;
        public object Image;

        public TestDevice(string name)
            : this(name, DeviceType.MainInstrument, true)
        {
        }

        /// <summary>
        /// Identity strings derive from the name: "bench" gives "bench-model", "bench-serial" and
        /// "bench-firmware".
        /// </summary>
        public TestDevice(string name, DeviceType type, bool active)
        {
            m_Name = name;
            m_ModelNumber = name + "-model";
            m_SerialNumber = name + "-serial";
            m_FirmwareVersion = name + "-firmware";
            m_DeviceType = type;
            m_Active = active;
        }

        /// <summary>
        /// Lets a test fire the device's hardware event as if the hardware had.
        /// </summary>
        public void Raise(HardwareEventArgs hea)
        {
            RaiseHardwareChange(this, hea);
        }

        public override bool CheckForDeviceReady(IInstrument Instrument) { return Ready; }
        public override int WaitForDeviceToBeReady(IInstrument Instrument, bool UICanBeShown)
        {
            WaitCalls++;
            return WaitAnswer;
        }
        public override int GoToIdleMode() { IdleCalls++; return 1; }
        public override void Shutdown() { ShutdownCalls++; }
        /// <summary>
        /// Answers embed the name or a fixed offset, so a test can tell which device served a call
        /// and with what argument: SendToDevice(5) gives 105.
        /// </summary>
        public override object GetAttribute(int AttribID) { return m_Name + " attribute " + AttribID; }
        public override object GetConfiguration() { return m_Name + " configuration"; }
        public override object GetCalibrationData() { return m_Name + " calibration"; }
        public override int SendToDevice(int WhatToSend) { return 100 + WhatToSend; }
        public override int ReadSettingsFromDevice(int WhatToRead) { return 200 + WhatToRead; }
        public override int Reset() { return 300; }
        public override object GetStatusInfo() { return m_Name + " status"; }
        protected override string createSettingsSummary() { return Settings; }
        protected override string createReadingsSummary() { return Readings; }
        public object GetImage(int ImageID) { return Image; }
        public string GetString(int StringID) { return Text; }
    }

    public class TestState : BaseCollectState
    {
    }

    /// <summary>
    /// An instrument with a "PipelineState"; devices are added by each test.
    /// </summary>
    public class TestInstrument : BaseInstrument
    {
        /// <summary>
        /// Interlocked keeps this count exact if StatusCheck is called from more than one thread.
        /// </summary>
        public int StatusChecks;
        public bool StatusCheckFails;

        public TestInstrument()
        {
            AddParameterObject("PipelineState", new TestState());
        }

        /// <summary>
        /// Exposes protected base state to the tests.
        /// </summary>
        public MyMutex Exclusive { get { return m_Exclusive; } }
        public bool CommunicationError { set { m_CommunicationError = value; } }

        public void StartMonitor(int interval)
        {
            m_StatusCheckInterval = interval;
            InitStatusMonitor();
        }

        protected override void StatusCheck()
        {
            Interlocked.Increment(ref StatusChecks);
            // Throwing here makes a status check fail.
            if (StatusCheckFails)
            {
                throw new InvalidOperationException("no answer");
            }
        }
    }

    public class TestPipeline : BasePipeline
    {
        /// <summary>
        /// Set to false to make Prepare fail after the base Prepare has run.
        /// </summary>
        public bool PrepareAnswer = true;
        public int Prepares;
        /// <summary>
        /// The status passed to each CleanUp, in call order.
        /// </summary>
        public List<PipelineStatus> CleanUps = new List<PipelineStatus>();

        public TestPipeline(params IPipelineStage[] stages)
        {
            foreach (IPipelineStage stage in stages)
            {
                Add(stage);
            }
        }

        /// <summary>
        /// Hands the stage list to the base constructor instead of adding the stages one by one.
        /// </summary>
        public TestPipeline(IList<IPipelineStage> stages)
            : base(stages)
        {
        }

        public override bool Prepare(IInstrument Instrument)
        {
            Prepares++;
            // The base Prepare always runs and Prepares counts every call; PrepareAnswer can only
            // turn a success into a failure.
            return base.Prepare(Instrument) && PrepareAnswer;
        }

        public override bool CleanUp(IInstrument Instrument, PipelineStatus Status)
        {
            CleanUps.Add(Status);
            return base.CleanUp(Instrument, Status);
        }
    }

    /// <summary>
    /// Implements ICreateAble, so the instrument's named-pipeline lookup hands out a fresh object
    /// rather than the stored one.
    /// </summary>
    public class CopyablePipeline : TestPipeline, ICreateAble
    {
        public object CreateNewObject()
        {
            // A new, empty pipeline, not a copy of this one's stages.
            return new CopyablePipeline();
        }
    }

    /// <summary>
    /// Reports its run count as progress, then answers with its body.
    /// </summary>
    public class TestStage : BaseStage
    {
        public int Runs;
        private Func<IInstrument, PipelineStatus> m_Body;

        public TestStage(Func<IInstrument, PipelineStatus> body)
        {
            m_Body = body;
        }

        /// <summary>
        /// The fixed answer is captured by the delegate and returned on every run.
        /// </summary>
        public TestStage(PipelineStatus answer)
            : this(delegate(IInstrument i) { return answer; })
        {
        }

        /// <summary>
        /// A stage that ends the run with a reading, as the last stage of a collect does.
        /// </summary>
        public static TestStage Completing(object reading)
        {
            // Sets the result and the top status before returning Complete, so the instrument
            // reports a Completion carrying reading.
            return new TestStage(delegate(IInstrument i)
            {
                i.MostRecentPipelineResult = reading;
                i.TopPipelineStatus = PipelineStatus.Complete;
                return PipelineStatus.Complete;
            });
        }

        public void Raise(OperationEventArgs oea)
        {
            RaiseStateChange(this, oea);
        }

        public override PipelineStatus Execute(IInstrument InstrumentObject)
        {
            Runs++;
            // The progress value is the run count, so the first run reports 1.
            Raise(new OperationEventArgs(OperationEventType.Progress, Runs));
            return m_Body(InstrumentObject);
        }
    }

    /// <summary>
    /// Plays a UI thread: what is posted to it waits until the test runs it, on the test's thread.
    /// Installed as the current context until disposed.
    /// </summary>
    public class QueueContext : SynchronizationContext, IDisposable
    {
        /// <summary>
        /// Posted callbacks wrapped with their state, run by RunUntil or RunPosted in arrival
        /// order.
        /// </summary>
        private BlockingCollection<Action> m_Posted = new BlockingCollection<Action>();
        /// <summary>
        /// Captured when the field initializer runs, before the constructor installs this context,
        /// so Dispose can restore whatever was current before.
        /// </summary>
        private SynchronizationContext m_Previous = Current;

        public QueueContext()
        {
            SetSynchronizationContext(this);
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            // Only queues the call, so Post returns at once on the posting thread.
            m_Posted.Add(delegate { d(state); });
        }

        /// <summary>
        /// Runs what is posted until the condition holds; false if nothing comes for 5 s.
        /// </summary>
        public bool RunUntil(Func<bool> condition)
        {
            Action posted;
            // The condition is checked before each take, so it may already hold and return true
            // without waiting, as after a synchronous Start.
            while (!condition())
            {
                // The 5 s limit applies to each item, not to the whole run.
                if (!m_Posted.TryTake(out posted, 5000))
                {
                    return false;
                }
                posted();
            }
            return true;
        }

        /// <summary>
        /// Runs what has been posted already, without waiting.
        /// </summary>
        public void RunPosted()
        {
            Action posted;
            // TryTake without a timeout stops as soon as the queue is empty.
            while (m_Posted.TryTake(out posted))
            {
                posted();
            }
        }

        public void Dispose()
        {
            // Restores the context from construction time; since the current context is per
            // thread, dispose on the thread that built this one.
            SetSynchronizationContext(m_Previous);
        }
    }

    /// <summary>
    /// Records an instrument's events.
    /// </summary>
    public class Recorder
    {
        public List<OperationEventArgs> Begins = new List<OperationEventArgs>();
        public List<OperationEventArgs> Changes = new List<OperationEventArgs>();
        public List<OperationEventArgs> Completions = new List<OperationEventArgs>();
        public List<HardwareEventArgs> Hardware = new List<HardwareEventArgs>();
        public List<object> HardwareSenders = new List<object>();
        /// <summary>
        /// Managed thread id for each StateChange, CompleteCollect and HardwareChange, in delivery
        /// order; BeginCollect adds none.
        /// </summary>
        public List<int> Threads = new List<int>();

        public Recorder(BaseInstrument instrument)
        {
            instrument.BeginCollect += delegate(object s, OperationEventArgs e) { Begins.Add(e); };
            instrument.StateChange += delegate(object s, OperationEventArgs e)
            {
                Changes.Add(e);
                Threads.Add(Thread.CurrentThread.ManagedThreadId);
            };
            instrument.CompleteCollect += delegate(object s, OperationEventArgs e)
            {
                Completions.Add(e);
                Threads.Add(Thread.CurrentThread.ManagedThreadId);
            };
            instrument.HardwareChange += delegate(object s, HardwareEventArgs e)
            {
                Hardware.Add(e);
                // The sender, so a test can check that the instrument, not the device, raised the
                // event.
                HardwareSenders.Add(s);
                Threads.Add(Thread.CurrentThread.ManagedThreadId);
            };
        }
    }
}
