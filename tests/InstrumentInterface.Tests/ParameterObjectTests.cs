/*
 * Covers the instrument's keyed stores. Parameter objects and named pipelines are found and
 * removed without regard to case. Calls on the ParameterObjects collection leave the instrument's
 * contents unchanged. A device's HardwareChange is forwarded once per event, with the instrument
 * as sender, while the device is held. A pipeline that implements ICreateAble is handed out as a
 * new object on each lookup.
 */
using System;
using Xunit;

namespace InstrumentInterface.Tests
{
    public class ParameterObjectTests
    {
        [Fact]
        public void ParameterObjectsAreFoundAndRemovedWhateverTheCase()
        {
            TestInstrument instrument = new TestInstrument();
            TestDevice bench = new TestDevice("bench");

            Assert.True(instrument.AddParameterObject("Bench", bench));
            Assert.Same(bench, instrument.GetParameterObject("BENCH"));
            Assert.Null(instrument.GetParameterObject("unknown"));

            // The returned collection accepts Add, Remove and Clear, yet the instrument still
            // holds its two entries, "PipelineState" and the bench, and "other" is never stored.
            ReadOnlyCollectionOfParamObjs objects = instrument.ParameterObjects;
            objects.Add("other", new TestDevice("other"));
            Assert.False(objects.Remove("bench"));
            objects.Clear();
            Assert.Equal(2, instrument.ParameterObjects.Count);
            Assert.Null(instrument.GetParameterObject("other"));

            Assert.True(instrument.RemoveParameterObject("bEnCh"));
            Assert.Null(instrument.GetParameterObject("bench"));
        }

        [Fact]
        public void ADeviceHardwareChangeIsTheInstrumentsOncePerEventWhileTheDeviceIsHeld()
        {
            TestInstrument instrument = new TestInstrument();
            TestDevice first = new TestDevice("first");
            TestDevice second = new TestDevice("second");
            Recorder events = new Recorder(instrument);
            HardwareEventArgs change = new HardwareEventArgs(HardwareChangeEventType.UserButton, first);

            instrument.AddParameterObject("bench", first);
            // Adding the same device twice under one key must not forward its events twice.
            instrument.AddParameterObject("bench", first);
            first.Raise(change);
            Assert.Same(change, Assert.Single(events.Hardware));
            Assert.Same(instrument, events.HardwareSenders[0]);

            // Replacing the object under "bench" stops forwarding from first.
            instrument.AddParameterObject("bench", second);
            first.Raise(change);
            Assert.Single(events.Hardware);

            // After removal, nothing is forwarded from second either.
            instrument.RemoveParameterObject("bench");
            second.Raise(change);
            Assert.Single(events.Hardware);
        }

        [Fact]
        public void AHardwareChangeSubscriberThatThrowsDoesNotKeepTheNextFromIt()
        {
            TestDevice device = new TestDevice("bench");
            int heard = 0;
            // The throwing handler is subscribed first, so heard reaches 1 only if raising goes on
            // past it.
            device.HardwareChange += delegate { throw new InvalidOperationException(); };
            device.HardwareChange += delegate { heard++; };

            device.Raise(new HardwareEventArgs(HardwareChangeEventType.UserButton));
            Assert.Equal(1, heard);
        }

        [Fact]
        public void NamedPipelinesIgnoreCaseAndCopyOnlyWhatCanBeCopied()
        {
            TestInstrument instrument = new TestInstrument();
            TestPipeline shared = new TestPipeline();
            CopyablePipeline template = new CopyablePipeline();

            Assert.True(instrument.AddNamedPipeline("Shared", shared));
            Assert.True(instrument.AddNamedPipeline("Template", template));
            Assert.Same(shared, instrument.GetNamedPipeline("SHARED"));
            IPipeline copy = instrument.GetNamedPipeline("template");
            Assert.IsType<CopyablePipeline>(copy);
            Assert.NotSame(template, copy);
            // Each lookup of the copyable pipeline gives another new object.
            Assert.NotSame(copy, instrument.GetNamedPipeline("template"));

            // Adding null under an existing key, in another case, returns false, yet afterwards
            // the lookup finds no pipeline there.
            Assert.False(instrument.AddNamedPipeline("sHARED", null));
            Assert.Null(instrument.GetNamedPipeline("shared"));
        }
    }
}
