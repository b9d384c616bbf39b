/*
 * Checks how BaseInstrument spreads calls over the devices it holds as parameter objects. The
 * areas are readiness checks and waits, idle and shutdown, the identity and device calls it passes
 * to the device under "bench", summaries, and UI strings and images. Each test adds TestDevice
 * objects with chosen answers and then compares call counters or returned values.
 */
using System;
using Xunit;

namespace InstrumentInterface.Tests
{
    public class DeviceTests
    {
        [Fact]
        public void ReadinessSkipsInactiveDevicesAndStopsAtTheFirstThatIsNotReady()
        {
            TestInstrument instrument = new TestInstrument();
            // Inactive, not ready and with a wait answer of 0, so any readiness check that asked
            // it would fail.
            TestDevice inactive = new TestDevice("inactive", DeviceType.SampleHandler, false);
            inactive.Ready = false;
            inactive.WaitAnswer = 0;
            TestDevice one = new TestDevice("one");
            TestDevice two = new TestDevice("two");
            // Any nonzero wait answer counts as ready.
            two.WaitAnswer = 2;
            instrument.AddParameterObject("inactive", inactive);
            instrument.AddParameterObject("one", one);
            instrument.AddParameterObject("two", two);

            Assert.True(instrument.CheckForDeviceReady(instrument));
            Assert.NotEqual(0, instrument.WaitForDeviceToBeReady(instrument));
            // Inactive devices are never asked to wait.
            Assert.Equal(0, inactive.WaitCalls);

            TestDevice later = new TestDevice("later");
            later.Ready = false;
            // Now one is not ready and was added before later, which is not ready either; the
            // error names only one, so the check stops at the first failing device in order of
            // addition.
            one.Ready = false;
            one.WaitAnswer = 0;
            instrument.AddParameterObject("later", later);
            Assert.False(instrument.CheckForDeviceReady(instrument));
            Assert.Equal("one not ready", instrument.LastOperationError);
            Assert.Equal(0, instrument.WaitForDeviceToBeReady(instrument));
            // two still has only the single wait call from the first round, so the second wait
            // stopped at one and never reached two.
            Assert.Equal(1, two.WaitCalls);
        }

        [Fact]
        public void IdleReachesActiveDevicesAndShutdownReachesAll()
        {
            TestInstrument instrument = new TestInstrument();
            TestDevice active = new TestDevice("active");
            TestDevice inactive = new TestDevice("inactive", DeviceType.SampleHandler, false);
            instrument.AddParameterObject("active", active);
            instrument.AddParameterObject("inactive", inactive);

            // Only the active device is sent to idle, while Shutdown reaches the inactive one too.
            Assert.Equal(1, instrument.GoToIdleMode());
            instrument.Shutdown();

            Assert.Equal(1, active.IdleCalls);
            Assert.Equal(0, inactive.IdleCalls);
            Assert.Equal(1, active.ShutdownCalls);
            Assert.Equal(1, inactive.ShutdownCalls);
        }

        [Fact]
        public void TheInstrumentSpeaksForItsBenchDevice()
        {
            TestInstrument instrument = new TestInstrument();
            // With no device under "bench", each identity property reads "unknown".
            Assert.Equal("unknown", instrument.Name);
            Assert.Equal("unknown", instrument.ModelNumber);
            Assert.Equal("unknown", instrument.SerialNumber);
            Assert.Equal("unknown", instrument.FirmwareVersion);

            TestDevice bench = new TestDevice("bench");
            // other is added first, yet identity comes from the key "bench", not from the order of
            // addition.
            instrument.AddParameterObject("other", new TestDevice("other"));
            instrument.AddParameterObject("bench", bench);

            Assert.Equal("bench", instrument.Name);
            Assert.Equal("bench-model", instrument.ModelNumber);
            Assert.Equal("bench-serial", instrument.SerialNumber);
            Assert.Equal("bench-firmware", instrument.FirmwareVersion);
            Assert.Equal("bench attribute 3", instrument.GetAttribute(3));
            Assert.Equal("bench configuration", instrument.GetConfiguration());
            Assert.Equal("bench calibration", instrument.GetCalibrationData());
            // TestDevice answers 100 plus the argument, so 105 shows the call reached the bench
            // device with 5; the next two calls use offsets 200 and 300 the same way.
            Assert.Equal(105, instrument.SendToDevice(5));
            Assert.Equal(206, instrument.ReadSettingsFromDevice(6));
            Assert.Equal(300, instrument.Reset());
            Assert.Equal("bench status", instrument.GetStatusInfo());
            // Setting Active on the instrument writes through to the bench device.
            instrument.Active = false;
            Assert.False(bench.Active);
        }

        [Fact]
        public void SummariesListTheIdentityThenEachDevice()
        {
            TestInstrument instrument = new TestInstrument();
            TestDevice bench = new TestDevice("bench");
            bench.Settings = "gain 2; ";
            bench.Readings = "reading 7";
            TestDevice other = new TestDevice("other");
            other.Readings = "reading 9";
            instrument.AddParameterObject("bench", bench);
            instrument.AddParameterObject("other", other);

            // A device summary is its settings string followed by its readings string; the
            // instrument summary is the bench's name, model and serial on one line, then each
            // device summary on its own line.
            Assert.Equal("gain 2; reading 7", bench.Summary);
            Assert.Equal("bench bench-model bench-serial" + Environment.NewLine + "gain 2; reading 7"
                + Environment.NewLine + "reading 9", instrument.Summary);

            // CreateNewObject must give a distinct TestDevice whose identity and summary match the
            // original.
            TestDevice copy = (TestDevice)bench.CreateNewObject();
            Assert.NotSame(bench, copy);
            Assert.Equal(bench.Name, copy.Name);
            Assert.Equal(bench.ModelNumber, copy.ModelNumber);
            Assert.Equal(bench.SerialNumber, copy.SerialNumber);
            Assert.Equal(bench.Summary, copy.Summary);
        }

        [Fact]
        public void UIElementsComeFromTheSampleHandlerThenTheMainInstrument()
        {
            TestInstrument instrument = new TestInstrument();
            // An inactive sample handler is skipped even though it has text.
            TestDevice idleHandler = new TestDevice("idle", DeviceType.SampleHandler, false);
            idleHandler.Text = "idle text";
            TestDevice handler = new TestDevice("handler", DeviceType.SampleHandler, true);
            handler.Text = "handler text";
            handler.Image = "handler image";
            TestDevice bench = new TestDevice("bench");
            bench.Text = "bench text";
            bench.Image = "bench image";
            instrument.AddParameterObject("idle", idleHandler);
            instrument.AddParameterObject("handler", handler);
            instrument.AddParameterObject("bench", bench);

            Assert.Equal("handler text", instrument.GetString(1));
            Assert.Equal("handler image", instrument.GetImage(1));

            // With the active handler's text and image null, the instrument falls back to the
            // main-instrument bench device.
            handler.Text = null;
            handler.Image = null;
            Assert.Equal("bench text", instrument.GetString(1));
            Assert.Equal("bench image", instrument.GetImage(1));

            // With no active source left, both answers are null.
            bench.Active = false;
            Assert.Null(instrument.GetString(1));
            Assert.Null(instrument.GetImage(1));
        }
    }
}
