/*
 * xUnit tests of the instrument's reported status. Status is Busy while the Exclusive mutex is
 * held, and CommunicationError makes Start fail with an Error result. A status monitor must report
 * each busy and available change exactly once, through the synchronization context it was started
 * under, even when every hardware query fails. MyMutex must refuse a second wait until it is
 * released.
 */
using System.Threading;
using Xunit;

namespace InstrumentInterface.Tests
{
    public class StatusTests
    {
        [Fact]
        public void StatusIsReadyBusyOrCommunicationError()
        {
            TestInstrument instrument = new TestInstrument();
            Assert.Equal(InstrumentStatus.Ready, instrument.Status);

            // Holding Exclusive is what makes the status read Busy, and it is released before the
            // error case.
            Assert.True(instrument.Exclusive.WaitOne(0, false));
            Assert.Equal(InstrumentStatus.Busy, instrument.Status);
            instrument.Exclusive.ReleaseMutex();

            instrument.CommunicationError = true;
            Assert.Equal(InstrumentStatus.CommunicationError, instrument.Status);
            instrument.Pipeline = new TestPipeline(TestStage.Completing("reading"));
            // With a communication error set, Start is expected to refuse and record Error as the
            // last operation status.
            Assert.False(instrument.Start(false));
            Assert.Equal(OperationStatus.Error, instrument.LastOperationStatus);
        }

        [Fact]
        public void TheMonitorReportsEachChangeOnceThroughTheContextThatStartedIt()
        {
            TestInstrument instrument = new TestInstrument();
            // Every hardware query fails, and the monitor goes on.
            instrument.StatusCheckFails = true;
            Recorder events = new Recorder(instrument);
            // Posted callbacks are run on this thread through RunUntil and RunPosted, and the
            // final check expects every event to arrive on this thread.
            using (QueueContext context = new QueueContext())
            {
                try
                {
                    instrument.StartMonitor(20);
                    Assert.True(SpinWait.SpinUntil(delegate { return instrument.StatusChecks > 0; }, 5000));

                    Assert.True(instrument.Exclusive.WaitOne(1000, false));
                    Assert.True(context.RunUntil(delegate { return events.Hardware.Count == 1; }));
                    instrument.Exclusive.ReleaseMutex();
                    Assert.True(context.RunUntil(delegate { return events.Hardware.Count == 2; }));

                    // Waiting through more than two further checks with no change, then draining
                    // the queue, shows that no duplicate event was posted.
                    int checks = instrument.StatusChecks;
                    Assert.True(SpinWait.SpinUntil(delegate { return instrument.StatusChecks > checks + 2; }, 5000));
                    context.RunPosted();
                }
                finally
                {
                    // Shutdown sits in finally so the monitor stops even when an assertion fails.
                    instrument.Shutdown();
                }
            }

            Assert.Equal(2, events.Hardware.Count);
            Assert.Equal(HardwareChangeEventType.DeviceBusy, events.Hardware[0].EventType);
            Assert.Equal(HardwareChangeEventType.DeviceAvailable, events.Hardware[1].EventType);
            Assert.Same(instrument, events.HardwareSenders[0]);
            Assert.All(events.Threads, delegate(int id) { Assert.Equal(Thread.CurrentThread.ManagedThreadId, id); });
        }

        [Fact]
        public void MyMutexRefusesASecondWaitUntilReleased()
        {
            MyMutex mutex = new MyMutex("test");
            Assert.True(mutex.WaitOne(0, false));
            Assert.True(mutex.IsLocked);
            // A second wait, even from the thread that holds the mutex, must time out.
            Assert.False(mutex.WaitOne(100, false));
            mutex.ReleaseMutex();
            Assert.True(mutex.WaitOne(100, false));
        }
    }
}
