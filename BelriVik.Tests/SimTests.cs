/*
 * Drives the sim side with fixed input, either through MainForm.simTimer_Tick reading the recorded
 * track named by SIMCONNECT_TRACK, or through Tracker.UpdateActiveFlight with samples from
 * TestEnv.Sample. The tests cover going online and offline, the timer falling back to its wait
 * interval, the flight recorder starting on departure and writing one file at arrival or when the
 * sim is lost, the events the recorder assigns, and task flags that are only set between start and
 * finish.
 */
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace BelriVik.Tests
{
    public class SimTests
    {
        static readonly string Track = Path.Combine(TestEnv.Stubs, "track.txt");

        [Fact]
        public void SamplesFromTheSimReachTheTrackerUntilTheSimQuits()
        {
            TestEnv.Reset();
            Environment.SetEnvironmentVariable("SIMCONNECT_TRACK", Track);
            using (var form = new MainForm())
            {
                // Ten ticks are enough for the recorded samples to reach the tracker and mark the
                // sim online.
                for (int i = 0; i < 10; i++) form.simTimer_Tick(null, null);
                Assert.True(form.tracker.IsSimOnline);
                Assert.True(Sim.IsMSFS2020);
                Assert.Equal("DG808S", form.tracker.ActiveFlight.AC);
                Assert.Equal(47.02667, form.tracker.ActiveFlight.LAT, 5);
                // Another 53 ticks run past the end of the recorded track, so the sim goes offline
                // and the timer switches back to the wait interval.
                for (int i = 0; i < 53; i++) form.simTimer_Tick(null, null);
                Assert.False(form.tracker.IsSimOnline);
                Assert.Equal(form.tracker.IntervalWaitforSim, TestEnv.Field<System.Windows.Forms.Timer>(form, "simTimer").Interval);
            }
        }

        [Fact]
        public void WithoutASimTheWindowWaitsForIt()
        {
            TestEnv.Reset();
            // Without a track, the first tick finds no sim, and the timer is left at the wait
            // interval.
            Environment.SetEnvironmentVariable("SIMCONNECT_TRACK", null);
            using (var form = new MainForm())
            {
                form.simTimer_Tick(null, null);
                Assert.False(form.tracker.IsSimOnline);
                Assert.Equal(form.tracker.IntervalWaitforSim, TestEnv.Field<System.Windows.Forms.Timer>(form, "simTimer").Interval);
            }
        }

        [Fact]
        public void RecorderWritesTheFlightAtArrival()
        {
            string folder = TestEnv.Reset();
            var tracker = new Tracker { IsFlightRecorder = true };
            // The aircraft stands on the ground, then is airborne at 600 (recording starts), then
            // rolls on the ground at 10 and finally stops (recording ends).
            tracker.UpdateActiveFlight(TestEnv.Sample(47, 8, 450, true, 0));
            tracker.UpdateActiveFlight(TestEnv.Sample(47.01, 8, 600));
            Assert.True(Recorder.IsRecording);
            tracker.UpdateActiveFlight(TestEnv.Sample(47.02, 8, 450, true, 10));
            tracker.UpdateActiveFlight(TestEnv.Sample(47.02, 8, 450, true, 0));
            Assert.False(Recorder.IsRecording);
            // Exactly one flight file is written, in a Flights folder under the folder returned by
            // Reset.
            Assert.Single(Directory.GetFiles(Path.Combine(folder, "Flights")));
        }

        [Fact]
        public void RecorderWritesTheFlightWhenTheSimConnectionIsLost()
        {
            string folder = TestEnv.Reset();
            Environment.SetEnvironmentVariable("SIMCONNECT_TRACK", Track);
            // The window is not in a using block because closing it is the step under test.
            var form = new MainForm();
            form.tracker.IsFlightRecorder = true;
            form.Show();
            for (int i = 0; i < 15; i++) form.simTimer_Tick(null, null);
            Assert.True(Recorder.IsRecording);
            // Closing the window drops the sim connection, which ends the recording and writes the
            // file.
            form.Close();
            Assert.False(Recorder.IsRecording);
            Assert.Single(Directory.GetFiles(Path.Combine(folder, "Flights")));
        }

        [Fact]
        public void RecorderEventsComeFromThePreviousSample()
        {
            string folder = TestEnv.Reset();
            var tracker = new Tracker { IsFlightRecorder = true };
            // One sample object is changed between updates, so each update differs from the one
            // before in a single respect.
            var sample = TestEnv.Sample(47, 8, 450, true, 0);
            tracker.UpdateActiveFlight(sample);
            sample = TestEnv.Sample(47.01, 8, 600);
            tracker.UpdateActiveFlight(sample);
            sample.Engine = 1;
            tracker.UpdateActiveFlight(sample);
            tracker.UpdateActiveFlight(sample);
            sample.Engine = 0;
            sample.TotalWeight = 500;
            tracker.UpdateActiveFlight(sample);
            tracker.UpdateActiveFlight(TestEnv.Sample(47.02, 8, 450, true, 10));
            tracker.UpdateActiveFlight(TestEnv.Sample(47.02, 8, 450, true, 0));
            string flight = File.ReadAllText(Directory.GetFiles(Path.Combine(folder, "Flights")).Single());
            // The Event number of each point in the file's Track array is read back as a
            // TrackEvent.
            var events = JObject.Parse(flight)["Track"].Select(tp => (TrackEvent)(int)tp["Event"]).ToArray();
            // There are six points for seven updates, the ground sample before takeoff giving
            // none. In order they are the first airborne sample, the engine switched on, an
            // unchanged sample, the weight raised from 450 to 500, touchdown, and the stop.
            Assert.Equal(new[] { TrackEvent.Departure, TrackEvent.EngineOn, TrackEvent.None, TrackEvent.Refuel, TrackEvent.Ground, TrackEvent.Arrival }, events);
        }

        [Fact]
        public void TaskFlagsLatchOnlyBetweenStartAndFinish()
        {
            string folder = TestEnv.Reset();
            var tracker = new Tracker();
            // GetTaskFromLocal reports success for the sample plan.
            Assert.True(tracker.GetTaskFromLocal(Path.Combine(TestEnv.Stubs, "SampleTask.pln")));
            var sample = TestEnv.Sample(47.0, 8.0, 600);
            sample.Engine = 1;
            // An engine run before the task is started does not set IsEngine.
            tracker.UpdateActiveFlight(sample);
            Assert.False(tracker.ActiveTask.IsEngine);
            sample.Engine = 0;
            // Moving north from 47.0 to 47.025 at longitude 8 starts the task, as the next
            // assertion shows.
            sample.latitude = 47.025;
            tracker.UpdateActiveFlight(sample);
            Assert.True(tracker.ActiveTask.IsStarted);
            // The engine runs after the start; IsEngine stays set even after it is switched off
            // again, and the flight's TSK_ENG counts it once.
            sample.Engine = 1;
            tracker.UpdateActiveFlight(sample);
            sample.Engine = 0;
            tracker.UpdateActiveFlight(sample);
            Assert.True(tracker.ActiveTask.IsEngine);
            Assert.Equal(1, tracker.ActiveFlight.TSK_ENG);
        }
    }
}
