/*
 * xUnit tests that build pipelines from test stages and run them against a test instrument. They
 * check that the status each stage returns steers execution: Continue goes on, SkipStage passes
 * over the next stage, and Restart starts again from the first stage. They also check that Abort
 * is used for clean up in nested pipelines, that stage progress is forwarded only while the stage
 * belongs to the pipeline, and that a throwing StateChange subscriber does not stop later ones.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace InstrumentInterface.Tests
{
    public class PipelineTests
    {
        [Fact]
        public void ExecuteFollowsContinueSkipStageRestartAndComplete()
        {
            TestInstrument instrument = new TestInstrument();
            TestStage first = new TestStage(PipelineStatus.Continue);
            TestStage skipping = new TestStage(PipelineStatus.SkipStage);
            TestStage skipped = new TestStage(PipelineStatus.Continue);
            // Counts calls to the last stage, so that its first call restarts the pipeline and its
            // second completes it.
            int passes = 0;
            TestStage last = new TestStage(delegate(IInstrument i)
            {
                if (++passes == 1)
                {
                    return PipelineStatus.Restart;
                }
                // The stage sets the instrument's top status to Complete as well as returning
                // Complete.
                i.TopPipelineStatus = PipelineStatus.Complete;
                return PipelineStatus.Complete;
            });
            TestPipeline pipeline = new TestPipeline(first, skipping, skipped, last);

            // Pass one runs first, then skipping, whose SkipStage leaves out skipped, then last,
            // which restarts; pass two repeats this and last completes, which gives the run counts
            // 2, 2, 0 and 2 below.
            Assert.Equal(PipelineStatus.Complete, ((IPipelineStage)pipeline).Execute(instrument));

            Assert.Equal(2, first.Runs);
            Assert.Equal(2, skipping.Runs);
            Assert.Equal(0, skipped.Runs);
            Assert.Equal(2, last.Runs);
            Assert.Equal(new[] { PipelineStatus.Complete }, pipeline.CleanUps.ToArray());
        }

        [Fact]
        public void AbortEndsThePipelineAndItsNestedPipelinesCleanUpWithAbort()
        {
            TestInstrument instrument = new TestInstrument();
            TestStage after = new TestStage(PipelineStatus.Complete);
            TestPipeline inner = new TestPipeline(new TestStage(PipelineStatus.Abort), after);
            TestPipeline outer = new TestPipeline((IPipelineStage)inner);
            // The top status is already Abort when the run starts, and the test expects the inner
            // pipeline's aborting first stage to keep the stage after it from running.
            instrument.TopPipelineStatus = PipelineStatus.Abort;

            Assert.True(outer.Prepare(instrument));
            Assert.Equal(1, inner.Prepares);
            ((IPipelineStage)outer).Execute(instrument);

            Assert.Equal(0, after.Runs);
            Assert.Equal(new[] { PipelineStatus.Abort }, outer.CleanUps.ToArray());
            // Once at the end of its own run, once through the outer pipeline's clean up.
            Assert.Equal(new[] { PipelineStatus.Abort, PipelineStatus.Abort }, inner.CleanUps.ToArray());

            // Outer's Prepare is expected to fail as soon as a nested pipeline's Prepare answers
            // false.
            inner.PrepareAnswer = false;
            Assert.False(outer.Prepare(instrument));
        }

        [Fact]
        public void StageProgressReachesTheInstrumentOnlyWhileTheStageIsInThePipeline()
        {
            TestStage listed = new TestStage(PipelineStatus.Continue);
            TestStage added = new TestStage(PipelineStatus.Continue);
            TestStage inserted = new TestStage(PipelineStatus.Continue);
            TestStage replacement = new TestStage(PipelineStatus.Continue);
            // Stages enter the pipeline through the constructor list, Add and Insert, and progress
            // from all three must be forwarded.
            TestPipeline pipeline = new TestPipeline(new List<IPipelineStage> { listed });
            pipeline.Add(added);
            pipeline.Insert(0, inserted);
            TestInstrument instrument = new TestInstrument();
            instrument.Pipeline = pipeline;
            Recorder events = new Recorder(instrument);
            OperationEventArgs progress = new OperationEventArgs(OperationEventType.Progress, 10.0);

            listed.Raise(progress);
            added.Raise(progress);
            inserted.Raise(progress);
            Assert.Equal(3, events.Changes.Count);

            // Removing a stage, or overwriting one through the indexer, stops forwarding from the
            // stage taken out, while its replacement is forwarded.
            pipeline.Remove(added);
            pipeline[pipeline.IndexOf(listed)] = replacement;
            listed.Raise(progress);
            added.Raise(progress);
            Assert.Equal(3, events.Changes.Count);
            replacement.Raise(progress);
            Assert.Equal(4, events.Changes.Count);
            // The recorder receives the very args object the stage raised, not a new one.
            Assert.Same(progress, events.Changes[3]);
        }

        [Fact]
        public void AStateChangeSubscriberThatThrowsDoesNotKeepTheNextFromIt()
        {
            TestStage stage = new TestStage(PipelineStatus.Continue);
            int heard = 0;
            // The first subscriber throws, and Raise must still reach the second.
            stage.StateChange += delegate { throw new InvalidOperationException(); };
            stage.StateChange += delegate { heard++; };

            stage.Raise(new OperationEventArgs(OperationEventType.Progress, 10.0));
            Assert.Equal(1, heard);
        }
    }
}
