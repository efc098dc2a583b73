/*
 * Tests the group-tracking side of Tracker and MainForm. They cover exchanging the own flight with
 * a group server, reading the server's status, converting units before sending, merging a returned
 * group with local values, adapting the send interval, and the local web server that serves the
 * group and accepts tasks. Each test starts from fresh settings through TestEnv.Reset or
 * TestEnv.NewTracker. Tests that need a group server run groupserver.py through Stub inside a
 * using block, so the python process is killed when the block ends.
 */
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Xunit;

namespace BelriVik.Tests
{
    public class GroupTests
    {
        /// <summary>
        /// The shared flight plan; later tests compare served and saved files against its text
        /// character for character.
        /// </summary>
        static readonly string Pln = Path.Combine(TestEnv.Stubs, "SampleTask.pln");

        [Fact]
        public void TheWindowSendsTheSimAircraftAndListsTheGroupItGetsBack()
        {
            using (var server = new Stub("groupserver.py"))
            {
                // Reset points the settings at the running server and clears SIMCONNECT_TRACK, so
                // the track variable has to be set after it and before the window is built.
                TestEnv.Reset(server.URL);
                Environment.SetEnvironmentVariable("SIMCONNECT_TRACK", Path.Combine(TestEnv.Stubs, "track.txt"));
                var form = new MainForm();
                form.Show();
                var list = TestEnv.Field<ListView>(form, "lvGroup");
                // The group comes back asynchronously, so WaitFor pumps window messages until the
                // list fills or 15 seconds pass; on a timeout the Items[0] assertions below throw
                // instead.
                TestEnv.WaitFor(() => list.Items.Count > 0);
                // The window is closed before the checks; its list items and the tracker's output
                // files can still be read afterwards.
                form.Close();
                Assert.Equal("Anna", list.Items[0].Text);
                Assert.Equal("DG808S", list.Items[0].SubItems[1].Text);
                // Only the unit suffix of the fourth column is checked, not the number.
                Assert.EndsWith(" ft", list.Items[0].SubItems[3].Text);
                // Besides filling the list, the tracker writes the group to two files: a whazzup
                // text that starts with !GENERAL and a JSON document with an ITEMS array.
                Assert.StartsWith("!GENERAL", File.ReadAllText(form.tracker.WhazzupFile));
                Assert.Equal("Anna", (string)JObject.Parse(File.ReadAllText(form.tracker.JsonFile))["ITEMS"][0]["NAME"]);
            }
        }

        [Fact]
        public void TheServerIsOnlineOnlyWhenItAnswers()
        {
            // FreePort hands back a port that was just released, so nothing should answer there
            // and the first status check has to report offline.
            var tracker = TestEnv.NewTracker("http://127.0.0.1:" + TestEnv.FreePort());
            tracker.CheckServerStatus();
            Assert.False(tracker.IsServerOnline);
            using (var server = new Stub("groupserver.py"))
            {
                // The same tracker is pointed at a live server, which shows that each call
                // rechecks the status instead of keeping the earlier answer.
                tracker.httpURL = server.URL;
                tracker.CheckServerStatus();
                Assert.True(tracker.IsServerOnline);
                // Reset never created group TEAM on this server, so the server answers but the
                // group does not exist yet.
                Assert.False(tracker.IsServerGroupExists);
            }
        }

        [Fact]
        public void TheServerGetsImperialUnitsAndNoTacticalDataWhenSoSet()
        {
            using (var server = new Stub("groupserver.py"))
            {
                var tracker = TestEnv.NewTracker(server.URL);
                var sample = TestEnv.Sample(47, 8, 1000, gs: 10);
                sample.FlapsPos = 3;
                sample.B21MacCready = 2;
                tracker.UpdateActiveFlight(sample);
                var sent = JObject.Parse(tracker.SendDataToServerJson(tracker.ActiveFlight))["ITEMS"][0];
                // The expected values match metres to feet (1000 × 3.28084 ≈ 3281), m/s to knots
                // (10 × 1.94384 ≈ 19.4, and MacCready 2 × 1.94384 ≈ 3.9) and kilograms to pounds
                // (the sample's 450 × 2.20462 ≈ 992.1).
                Assert.Equal(3281, (double)sent["MSL"]);
                Assert.Equal(19.4, (double)sent["GS"]);
                Assert.Equal("0", (string)sent["FLAPS"]);
                Assert.Equal(3.9, (double)sent["MC"]);
                Assert.Equal(992.1, (double)sent["TW"]);

                // With tactical data withheld, flaps become "-" and MacCready and total weight
                // become 0; the other fields are not checked here.
                tracker.IsSendNoTacticalData = true;
                sent = JObject.Parse(tracker.SendDataToServerJson(tracker.ActiveFlight))["ITEMS"][0];
                Assert.Equal("-", (string)sent["FLAPS"]);
                Assert.Equal(0, (double)sent["MC"]);
                Assert.Equal(0, (double)sent["TW"]);
            }
        }

        [Fact]
        public void TheOwnEntryTakesLocalValuesAndOthersTheirDistance()
        {
            var tracker = TestEnv.NewTracker();
            // The own entry has ID A1, the PilotID written by Reset, and a stale position and
            // altitude. The second pilot has no altitude at all.
            tracker.UpdateActiveFlights("{\"ITEMS\":[{\"ID\":\"A1\",\"NAME\":\"Anna\",\"LAT\":10,\"LON\":10,\"MSL\":1},"
                + "{\"ID\":\"B2\",\"NAME\":\"Ben\",\"LAT\":47.1,\"LON\":8}]}");
            // A local sample replaces the server's values in the own entry and leaves the other
            // entry alone.
            tracker.UpdateActiveFlight(TestEnv.Sample(47, 8, 1000));
            Assert.Equal(47, tracker.ActiveGroup.ITEMS[0].LAT);
            Assert.Equal(3281, tracker.ActiveGroup.ITEMS[0].MSL);
            // The other pilot is 0.1° of latitude further north, which is 6 arc minutes and so 6.0
            // nautical miles.
            Assert.Equal(6.0, tracker.ActiveGroup.ITEMS[1].DIS);
            // The whazzup text is rebuilt from the merged group.
            Assert.Contains("Ben", tracker.ResponseWhazzup);

            // A plain "FALSE" reply in place of JSON leaves the group empty rather than keeping
            // the old entries.
            tracker.UpdateActiveFlights("FALSE");
            Assert.Empty(tracker.ActiveGroup.ITEMS);
        }

        [Fact]
        public void TheIntervalFollowsTheLatencyOfEveryTenthSend()
        {
            var tracker = TestEnv.NewTracker();
            // The interval field is private, so reflection seeds a starting interval of 3 seconds.
            typeof(Tracker).GetField("currentIntervalSeconds", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(tracker, 3);
            // Nine sends leave the interval as it is; the tenth recomputes it, and against the
            // unanswering default server it drops from 3 to 2.
            for (int i = 0; i < 9; i++) tracker.SendDataToServerJson(tracker.ActiveFlight);
            Assert.Equal(3, tracker.CurrentIntervalSeconds);
            tracker.SendDataToServerJson(tracker.ActiveFlight);
            Assert.Equal(2, tracker.CurrentIntervalSeconds);
        }

        [Fact]
        public void TheLocalWebServerServesTheGroupAndTakesATask()
        {
            var tracker = TestEnv.NewTracker();
            // WebSrv is static; Stop in the finally block frees it for the next test that starts
            // it.
            WebSrv.Start(tracker);
            try
            {
                // httpPort comes from the httpPollPort value that Reset set to a free port.
                string url = "http://127.0.0.1:" + tracker.httpPort;
                Assert.Contains("<html", TestEnv.Get(url + "/live/"));
                tracker.UpdateActiveFlights("{\"ITEMS\":[{\"ID\":\"B2\",\"NAME\":\"Ben\",\"LAT\":47.1,\"LON\":8}]}");
                Assert.Equal("Ben", (string)JObject.Parse(TestEnv.Get(url + "/json"))["ITEMS"][0]["NAME"]);
                // The root path serves the whazzup text, while /json serves the same group as
                // JSON.
                Assert.StartsWith("!GENERAL", TestEnv.Get(url + "/"));

                // A SET command carries the task name, the plan text and a group name in GN.
                var task = new JObject { ["CMD"] = "SET", ["TASK"] = "SampleTask", ["TASKDATA"] = File.ReadAllText(Pln), ["GN"] = "EVENING" };
                Assert.Equal("TRUE", TestEnv.Post(url + "/settask", task.ToString()));
                // The GN value reaches the tracker's group name, the stored task item and the
                // parsed task alike.
                Assert.Equal("EVENING", tracker.GroupName);
                Assert.Equal("EVENING", tracker.ActiveTaskItem.GN);
                Assert.Equal("EVENING", tracker.ActiveTask.GN);
                // The posted plan is saved in a subfolder named after the task.
                Assert.True(File.Exists(Path.Combine(tracker.TaskFolder, "SampleTask", "SampleTask.pln")));
                Assert.Equal(File.ReadAllText(Pln), TestEnv.Get(url + "/activetaskpln"));
                Assert.Equal("SampleTask", (string)JObject.Parse(TestEnv.Get(url + "/activetask"))["Name"]);

                // A browser preflight request: the server has to answer OPTIONS with 200 and allow
                // the Content-Type header, or a browser page could not post JSON to /settask.
                var options = (HttpWebRequest)WebRequest.Create(url + "/settask");
                options.Method = "OPTIONS";
                using (var reply = (HttpWebResponse)options.GetResponse())
                {
                    Assert.Equal(HttpStatusCode.OK, reply.StatusCode);
                    Assert.Equal("Content-Type", reply.Headers["Access-Control-Allow-Headers"]);
                }
            }
            finally
            {
                WebSrv.Stop();
            }
        }

        [Fact]
        public void ATaskFromTheWebStaysInTheTaskFolderAndNeedsACommand()
        {
            var tracker = TestEnv.NewTracker();
            string pln = File.ReadAllText(Pln);
            // The task name "../Outside" would lead out of the task folder. It is refused with
            // FALSE, and no file appears in the parent folder.
            Assert.Equal("FALSE", tracker.processSetTask(new JObject { ["CMD"] = "SET", ["TASK"] = "../Outside", ["TASKDATA"] = pln }.ToString()));
            Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(tracker.TaskFolder), "Outside.pln")));
            // A request without CMD and a body that is not JSON are both refused.
            Assert.Equal("FALSE", tracker.processSetTask(new JObject { ["TASK"] = "SampleTask", ["TASKDATA"] = pln }.ToString()));
            Assert.Equal("FALSE", tracker.processSetTask("not json"));
            // None of the refused requests load a task or change the group from the TEAM value set
            // by Reset.
            Assert.False(tracker.IsTaskLoaded);
            Assert.Equal("TEAM", tracker.GroupName);
        }
    }
}
