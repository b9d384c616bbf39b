/*
 * Builds an instrument holding one bench device and a collect state, gives it a two-stage
 * pipeline, and runs a collect twice, once with Start(false) and once with Start(true). Each stage
 * reports progress through RaiseStateChange. The read stage takes a measurement from the device it
 * looks up under the key "bench", stores it as the pipeline result and marks the run complete. For
 * the asynchronous run, Main installs QueueContext before Start and then pumps it on its own
 * thread until the CompleteCollect handler sets an event, giving up after ten seconds with nothing
 * posted.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using InstrumentInterface;

namespace Example
{
    /// <summary>
    /// The bench device: its identity, and a settings and a readings summary.
    /// </summary>
    class BenchDevice : BaseDevice
    {
        /// <summary>
        /// Counts Measure calls; each reading is derived from this count.
        /// </summary>
        private int m_Runs;
        private double m_LastReading;

        public BenchDevice()
        {
            m_Name = "Bench";
            m_ModelNumber = "B-100";
            m_SerialNumber = "SN-0001";
            m_Active = true;
        }

        /// <summary>
        /// Takes one reading; a real driver would ask the hardware.
        /// </summary>
        public double Measure()
        {
            m_Runs++;
            // Readings rise by 0.01 per call: the first call gives 0.51 and the second 0.52, so
            // after Main's two collects the last reading is 0.52.
            m_LastReading = 0.5 + 0.01 * m_Runs;
            return m_LastReading;
        }

        protected override string createSettingsSummary()
        {
            // The device summary is this settings string followed by the readings string, so the
            // trailing space here separates the two.
            return "Wavelength 540 nm. ";
        }

        protected override string createReadingsSummary()
        {
            // Before any Measure call m_LastReading is 0, so the summary Main prints before
            // collecting shows a last reading of 0.
            return "Last reading " + m_LastReading + " A.";
        }
    }

    class CollectState : BaseCollectState
    {
    }

    class ExampleInstrument : BaseInstrument
    {
        public ExampleInstrument()
        {
            // ReadStage finds the device under this key, and the instrument takes its name, model
            // and serial from whatever is held under "bench".
            AddParameterObject("bench", new BenchDevice());
            // Without an object under "PipelineState", a collect ends with an error completion
            // before any stage runs.
            AddParameterObject("PipelineState", new CollectState());
        }
    }

    class ExamplePipeline : BasePipeline
    {
    }

    class WarmUpStage : BaseStage
    {
        public override PipelineStatus Execute(IInstrument InstrumentObject)
        {
            // Reports 50 percent; Main's StateChange handler prints it.
            RaiseStateChange(this, new OperationEventArgs(OperationEventType.Progress, 50.0));
            return PipelineStatus.Continue;
        }
    }

    class ReadStage : BaseStage
    {
        public override PipelineStatus Execute(IInstrument InstrumentObject)
        {
            // The key lookup ignores case.
            BenchDevice bench = InstrumentObject.GetParameterObject("bench") as BenchDevice;
            // The value stored here is what CompleteCollect reports as OperationResult.
            InstrumentObject.MostRecentPipelineResult = bench.Measure();
            RaiseStateChange(this, new OperationEventArgs(OperationEventType.Progress, 100.0));
            // Sets the instrument-wide status as well as returning Complete, as
            // TestStage.Completing does for the last stage in the tests.
            InstrumentObject.TopPipelineStatus = PipelineStatus.Complete;
            return PipelineStatus.Complete;
        }
    }

    /// <summary>
    /// Plays the caller's UI thread: what the instrument posts to it runs in order on the thread
    /// that pumps it.
    /// </summary>
    class QueueContext : SynchronizationContext
    {
        /// <summary>
        /// Callbacks posted from any thread, with their state, waiting for PumpUntil to run them in
        /// arrival order.
        /// </summary>
        private BlockingCollection<KeyValuePair<SendOrPostCallback, object>> m_Posted =
            new BlockingCollection<KeyValuePair<SendOrPostCallback, object>>();

        public override void Post(SendOrPostCallback d, object state)
        {
            // Only queues the callback, so the posting thread never waits for it to run.
            m_Posted.Add(new KeyValuePair<SendOrPostCallback, object>(d, state));
        }

        /// <summary>
        /// Runs what is posted until done is set; false when nothing comes for the timeout.
        /// </summary>
        public bool PumpUntil(WaitHandle done, int timeout)
        {
            KeyValuePair<SendOrPostCallback, object> posted;
            // done is checked before each take, so a callback that sets it ends the loop right
            // after it runs, even with more items queued.
            while (!done.WaitOne(0))
            {
                // The timeout bounds the wait for each next item, not the whole pump: with 10000
                // from Main, any ten-second gap between posts ends it.
                if (!m_Posted.TryTake(out posted, timeout))
                {
                    return false;
                }
                posted.Key(posted.Value);
            }
            return true;
        }
    }

    class Program
    {
        static void Main()
        {
            ExampleInstrument instrument = new ExampleInstrument();
            ExamplePipeline pipeline = new ExamplePipeline();
            pipeline.Add(new WarmUpStage());
            pipeline.Add(new ReadStage());
            instrument.Pipeline = pipeline;

            // A ManualResetEvent stays set until Reset, so PumpUntil's WaitOne(0) poll sees it
            // however late it checks.
            ManualResetEvent completed = new ManualResetEvent(false);
            instrument.StateChange += delegate(object sender, OperationEventArgs e)
            {
                Console.WriteLine("StateChange: {0} {1}%", e.EventType, e.PercentDone);
            };
            instrument.CompleteCollect += delegate(object sender, OperationEventArgs e)
            {
                Console.WriteLine("CompleteCollect: {0}, result {1}, errors {2}", e.EventType, e.OperationResult, e.Errors);
                completed.Set();
            };

            Console.WriteLine(instrument.Summary);

            Console.WriteLine("Start(false):");
            // Start(false) returns only after the run has finished, so its CompleteCollect line
            // prints before the next heading.
            instrument.Start(false);

            Console.WriteLine("Start(true):");
            // Clears the Set made by the first run's CompleteCollect; without this, PumpUntil
            // would see done at once and return before the second run had reported.
            completed.Reset();
            QueueContext context = new QueueContext();
            // Installed before Start(true), because the tests show the asynchronous run reports
            // through the context that is current at Start.
            SynchronizationContext.SetSynchronizationContext(context);
            instrument.Start(true);
            // PumpUntil returns false only after ten seconds with nothing posted; the process then
            // exits with code 1.
            if (!context.PumpUntil(completed, 10000))
            {
                Console.WriteLine("No CompleteCollect within 10 s.");
                Environment.Exit(1);
            }
            // This summary now shows the reading taken by the second collect.
            Console.WriteLine(instrument.Summary);
        }
    }
}
