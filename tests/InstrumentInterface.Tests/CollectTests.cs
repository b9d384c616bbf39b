/*
 * Exercises the collect run of BaseInstrument through TestInstrument, TestPipeline and TestStage.
 * The tests check that Start calls Prepare, runs the stages in order, raises BeginCollect,
 * StateChange and CompleteCollect, and leaves the instrument Ready again. Each test builds its
 * instrument with instrumentWith and records events with Recorder. For Start(true) a test installs
 * a QueueContext and drains it with RunUntil, and the asynchronous test expects completions to
 * arrive only when RunUntil runs them. The cases cover a missing pipeline or state, a failed
 * Prepare, a device that is not ready, a throwing stage, a second Start during a run, Halt, and a
 * throwing subscriber.
 */
using System;
using System.Threading;
using Xunit;

namespace InstrumentInterface.Tests
{
    public class CollectTests
    {
        /// <summary>
        /// Every instrument built here holds a TestDevice under "bench" next to the "PipelineState"
        /// that TestInstrument adds; the stages run in the order given.
        /// </summary>
        private static TestInstrument instrumentWith(params IPipelineStage[] stages)
        {
            TestInstrument instrument = new TestInstrument();
            instrument.AddParameterObject("bench", new TestDevice("bench"));
            instrument.Pipeline = new TestPipeline(stages);
            return instrument;
        }

        [Fact]
        public void SynchronousStartRunsThePipelineAndCompletesWithTheResult()
        {
            TestStage first = new TestStage(PipelineStatus.Continue);
            // The first stage answers Continue so the run goes on to the second, which stores
            // "reading" and completes.
            TestInstrument instrument = instrumentWith(first, TestStage.Completing("reading"));
            // Inactive, so the idle step after the run must skip it.
            TestDevice idle = new TestDevice("idle", DeviceType.SampleHandler, false);
            instrument.AddParameterObject("idle", idle);
            // Nonzero answers are ready, whatever their bits.
            TestDevice second = new TestDevice("second");
            second.WaitAnswer = 2;
            instrument.AddParameterObject("second", second);
            Recorder events = new Recorder(instrument);

            Assert.True(instrument.Start(false));

            Assert.Equal(OperationEventType.Started, Assert.Single(events.Begins).EventType);
            Assert.Equal(1, ((TestPipeline)instrument.Pipeline).Prepares);
            Assert.Equal(1, first.Runs);
            // One Progress event from each of the two stages, since TestStage raises one per
            // Execute.
            Assert.Equal(2, events.Changes.Count);
            // After the run the active bench device is sent to idle exactly once, and the inactive
            // device below is not called.
            Assert.Equal(1, ((TestDevice)instrument.GetParameterObject("bench")).IdleCalls);
            Assert.Equal(0, idle.IdleCalls);
            OperationEventArgs done = Assert.Single(events.Completions);
            Assert.Equal(OperationEventType.Completion, done.EventType);
            // OperationResult carries the MostRecentPipelineResult set by the completing stage.
            Assert.Equal("reading", done.OperationResult);
            Assert.Equal(OperationStatus.Success, instrument.LastOperationStatus);
            Assert.Equal(InstrumentStatus.Ready, instrument.Status);
        }

        [Fact]
        public void StartCompletesWithErrorWithoutAPipelineOrWhenPrepareFails()
        {
            // With no pipeline assigned, Start returns false and still raises a single
            // CompleteCollect, of type Error.
            TestInstrument bare = new TestInstrument();
            Recorder bareEvents = new Recorder(bare);
            Assert.False(bare.Start(false));
            Assert.Equal(OperationEventType.Error, Assert.Single(bareEvents.Completions).EventType);

            TestStage stage = TestStage.Completing("reading");
            // Its pipeline's Prepare is then made to answer false, so no stage may run.
            TestInstrument refused = instrumentWith(stage);
            ((TestPipeline)refused.Pipeline).PrepareAnswer = false;
            Recorder refusedEvents = new Recorder(refused);
            Assert.False(refused.Start(false));
            Assert.Equal(OperationEventType.Error, Assert.Single(refusedEvents.Completions).EventType);
            Assert.Equal(0, stage.Runs);
            // Both released the instrument.
            Assert.Equal(InstrumentStatus.Ready, bare.Status);
            Assert.Equal(InstrumentStatus.Ready, refused.Status);
        }

        [Fact]
        public void ADeviceThatIsNotReadyCancelsTheCollectBeforeAnyStage()
        {
            TestStage stage = TestStage.Completing("reading");
            TestInstrument instrument = instrumentWith(stage);
            ((TestDevice)instrument.GetParameterObject("bench")).WaitAnswer = 0;
            Recorder events = new Recorder(instrument);

            // The bench device was given a wait answer of 0, which the instrument reads as not
            // ready; the collect must end as UserCanceledCollect with an Abort completion.
            Assert.False(instrument.Start(false));

            Assert.Equal(0, stage.Runs);
            Assert.Equal(OperationStatus.UserCanceledCollect, instrument.LastOperationStatus);
            Assert.Equal(OperationEventType.Abort, Assert.Single(events.Completions).EventType);
        }

        [Fact]
        public void WithoutAPipelineStateTheCompletionCarriesTheExceptionMessage()
        {
            TestStage stage = TestStage.Completing("reading");
            TestInstrument instrument = instrumentWith(stage);
            // With the state object removed, the run fails when it assigns the state's Pipeline,
            // before any stage.
            instrument.RemoveParameterObject("PipelineState");
            Recorder events = new Recorder(instrument);

            Assert.False(instrument.Start(false));

            OperationEventArgs done = Assert.Single(events.Completions);
            Assert.Equal(OperationEventType.Error, done.EventType);
            BaseCollectState missing = null;
            // The expected text comes from a NullReferenceException raised the same way, so the
            // test does not depend on how the runtime words that message.
            NullReferenceException expected = Assert.Throws<NullReferenceException>(delegate { missing.Pipeline = null; });
            Assert.Equal(expected.Message, done.Errors);
            Assert.Equal(0, stage.Runs);
            Assert.Equal(InstrumentStatus.Ready, instrument.Status);
        }

        [Fact]
        public void AsynchronousStartReportsThroughTheContextCurrentAtStart()
        {
            // The gate holds the first stage on the worker thread, so the test can see the
            // instrument Busy with no completion yet; the 5 s wait bounds a hang.
            ManualResetEvent gate = new ManualResetEvent(false);
            TestStage waiting = new TestStage(delegate(IInstrument i)
            {
                gate.WaitOne(5000);
                return PipelineStatus.Continue;
            });
            TestInstrument instrument = instrumentWith(waiting, TestStage.Completing("reading"));
            Recorder events = new Recorder(instrument);
            // Building the context makes it current, and it must be current before Start(true).
            using (QueueContext context = new QueueContext())
            {
                Assert.True(instrument.Start(true));

                Assert.Equal(InstrumentStatus.Busy, instrument.Status);
                Assert.Empty(events.Completions);
                gate.Set();
                // Runs posted callbacks on this thread until the completion arrives; false means 5
                // s passed with nothing posted.
                Assert.True(context.RunUntil(delegate { return events.Completions.Count == 1; }));
            }

            Assert.Equal(2, events.Changes.Count);
            // Every StateChange and CompleteCollect handler ran on the test thread, which shows
            // they came through the context rather than from the worker.
            Assert.All(events.Threads, delegate(int id) { Assert.Equal(Thread.CurrentThread.ManagedThreadId, id); });
            Assert.Equal(OperationEventType.Completion, events.Completions[0].EventType);
            Assert.Equal("reading", events.Completions[0].OperationResult);
            Assert.Equal(InstrumentStatus.Ready, instrument.Status);
        }

        [Fact]
        public void AStageThatThrowsEndsTheRunWithAnErrorCompletionOnEitherThread()
        {
            // Runs the same case both ways; for false the completion is already recorded when
            // RunUntil starts, so its condition holds at once.
            foreach (bool async in new bool[] { false, true })
            {
                TestInstrument instrument = instrumentWith(new TestStage(delegate(IInstrument i)
                {
                    throw new InvalidOperationException("stage failed");
                }));
                Recorder events = new Recorder(instrument);
                using (QueueContext context = new QueueContext())
                {
                    instrument.Start(async);
                    Assert.True(context.RunUntil(delegate { return events.Completions.Count == 1; }));
                }

                Assert.Equal(OperationEventType.Error, events.Completions[0].EventType);
                // Errors carries the thrown exception's message.
                Assert.Equal("stage failed", events.Completions[0].Errors);
                Assert.Equal(InstrumentStatus.Ready, instrument.Status);
            }
        }

        [Fact]
        public void ASecondStartIsRefusedWhileARunHoldsTheInstrument()
        {
            ManualResetEvent gate = new ManualResetEvent(false);
            TestInstrument instrument = instrumentWith(new TestStage(delegate(IInstrument i)
            {
                gate.WaitOne(5000);
                return PipelineStatus.Complete;
            }));
            Recorder events = new Recorder(instrument);
            using (QueueContext context = new QueueContext())
            {
                Assert.True(instrument.Start(true));

                // While the first run is held at the gate, a synchronous Start is refused with
                // false.
                Assert.False(instrument.Start(false));
                // The refusal leaves the running run's status and events alone.
                Assert.Equal(0, instrument.LastOperationError);
                Assert.Empty(events.Completions);

                gate.Set();
                Assert.True(context.RunUntil(delegate { return events.Completions.Count == 1; }));
            }
            Assert.Equal(OperationEventType.Completion, events.Completions[0].EventType);
        }

        [Fact]
        public void HaltStopsTheRunBeforeTheNextStageUntilReset()
        {
            TestStage last = TestStage.Completing("reading");
            // Declared first, so the stage body can call Halt on the instrument that runs it.
            TestInstrument instrument = null;
            instrument = instrumentWith(new TestStage(delegate(IInstrument i)
            {
                // Halting inside the first stage stops the run before the next stage, so last
                // never runs.
                instrument.Halt();
                return PipelineStatus.Continue;
            }), last);
            Recorder events = new Recorder(instrument);

            Assert.False(instrument.Start(false));

            Assert.Equal(0, last.Runs);
            OperationEventArgs done = Assert.Single(events.Completions);
            Assert.Equal(OperationEventType.Abort, done.EventType);
            Assert.Equal("User canceled operation", done.StatusDescription);
            // The halt stays set after the run: WaitHalt(0) reports it without blocking, and only
            // ResetHalt clears it.
            Assert.True(instrument.Halted);
            Assert.True(instrument.WaitHalt(0));
            instrument.ResetHalt();
            Assert.False(instrument.Halted);
            Assert.False(instrument.WaitHalt(0));
        }

        [Fact]
        public void ACompleteCollectSubscriberThatThrowsDoesNotKeepTheNextFromIt()
        {
            TestInstrument instrument = instrumentWith(TestStage.Completing("reading"));
            // Subscribed before Recorder's handler, so the recorder hears the completion only if
            // delivery goes on past this throwing subscriber.
            instrument.CompleteCollect += delegate { throw new InvalidOperationException(); };
            Recorder events = new Recorder(instrument);

            // Start still returns true, since the subscriber's exception does not turn the run
            // into a failure.
            Assert.True(instrument.Start(false));
            Assert.Single(events.Completions);
        }
    }
}
