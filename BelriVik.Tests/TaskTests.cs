/*
 * Exercises Task and the task features of Tracker and MainForm. These are following a local plan,
 * altitude minimums at waypoints, the start radius, remaining distance, start and finish marks,
 * loading a plan from Simbrief, group tasks on the server with their secret, and the link for the
 * task planner. Variants of the sample plan are made by editing its text with string replacements.
 * Private controls and handlers are reached through TestEnv.Field and TestEnv.Call. Tests that
 * need a server run a python script through Stub.
 */
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace BelriVik.Tests
{
    public class TaskTests
    {
        /// <summary>
        /// Tests that upload or download a task use this plan together with the weather preset in
        /// Wpr.
        /// </summary>
        static readonly string Pln = Path.Combine(TestEnv.Stubs, "SampleTask.pln");
        static readonly string Wpr = Path.Combine(TestEnv.Stubs, "SampleTask.wpr");

        /// <summary>
        /// The task summary text that the window shows in txtTask.
        /// </summary>
        static string TaskText(MainForm form)
        {
            return TestEnv.Field<TextBox>(form, "txtTask").Text;
        }

        [Fact]
        public void ALocalTaskIsFollowedInTheWindowAndSentWithTheTrackingData()
        {
            using (var server = new Stub("groupserver.py"))
            {
                TestEnv.Reset(server.URL);
                using (var form = new MainForm())
                {
                    Assert.True(form.tracker.GetTaskFromLocal(Pln));
                    // The three samples are at the start point, just north of it (which starts the
                    // task), and at ALPHA's position.
                    form.tracker.UpdateActiveFlight(TestEnv.Sample(47.0, 8, 500));
                    form.tracker.UpdateActiveFlight(TestEnv.Sample(47.025, 8, 500));
                    form.tracker.UpdateActiveFlight(TestEnv.Sample(47.12, 8.05, 500));
                    // showTask is called directly to refresh the window from the tracker's task.
                    TestEnv.Call(form, "showTask");
                    var events = TestEnv.Field<ListBox>(form, "lbTaskEvents").Items.Cast<string>().ToList();
                    // The events list names the waypoints in the order they were passed.
                    Assert.EndsWith("passed: START", events[0]);
                    Assert.EndsWith("passed: ALPHA", events[1]);
                    Assert.Contains("Next waypoint: BRAVO", TaskText(form));
                    // The next waypoint also goes to the server, as TSK_NEXT in the sent data.
                    var sent = JObject.Parse(form.tracker.SendDataToServerJson(form.tracker.ActiveFlight))["ITEMS"][0];
                    Assert.Equal("BRAVO", (string)sent["TSK_NEXT"]);
                }
            }
        }

        [Fact]
        public void AWaypointBelowItsMinimumIsMissedOnceThenPassedHigher()
        {
            // The edit inserts "/3000" into ALPHA's entry; the test expects this to act as a
            // minimum height for ALPHA.
            var task = new Task(File.ReadAllText(Pln).Replace("ALPHA+1200x2000", "ALPHA+1200/3000x2000"), "TEAM", "");
            int missed = 0, passed = 0;
            task.WaypointMissed += (s, e) => missed++;
            task.WaypointSuccess += (s, e) => passed++;
            task.Update(47.0, 8, 1000);
            task.Update(47.025, 8, 1000);
            // Two samples at ALPHA at 500, under the minimum, count as a single miss and not two.
            task.Update(47.12, 8.05, 500);
            task.Update(47.1201, 8.05, 500);
            Assert.Equal(1, missed);
            // After a miss, the next waypoint shown is a "WP too low" entry instead of the
            // following waypoint.
            Assert.StartsWith("WP too low", task.NextWP().Name);
            // Coming back to ALPHA at 1000 passes it. The two passes counted are START and ALPHA,
            // and BRAVO becomes next.
            task.Update(47.12, 8.05, 1000);
            Assert.Equal(2, passed);
            Assert.Equal("BRAVO", task.NextWP().Name);
        }

        [Fact]
        public void TheStartNeedsItsRadiusAndTheDistanceToFinishCountsTheLegsLeft()
        {
            var task = new Task(File.ReadAllText(Pln), "TEAM", "");
            // Crossing northward at longitude 8.07 stays outside the start radius, so the task
            // does not start, and the distance left is the whole task Distance.
            task.Update(47.0, 8.07, 500);
            task.Update(47.025, 8.07, 500);
            Assert.False(task.IsStarted);
            Assert.Equal(task.Distance, task.DistanceAircraftToFinish());
            task.Update(47.0, 8, 500);
            task.Update(47.025, 8, 500);
            Assert.True(task.IsStarted);
            // After the start, the distance left is the way to the next waypoint plus the leg
            // lengths of waypoints 3 and 4; the check uses 3 decimals.
            double legsLeft = task.Waypoints[3].DistanceTo + task.Waypoints[4].DistanceTo;
            Assert.Equal(task.DistanceAircraftToNextWP() + legsLeft, task.DistanceAircraftToFinish(), 3);
        }

        [Fact]
        public void AMarkedFirstWaypointIsTheStartAndTheNextMarkTheFinishAlsoAfterAClear()
        {
            // The task is first built from the unedited plan, so Clear has to reset the indices it
            // set there.
            var task = new Task(File.ReadAllText(Pln), "TEAM", "");
            string pln = File.ReadAllText(Pln).Replace("*START", "START");
            // Adding 4 to the index of the id="FIELD" attribute lands just after its opening
            // quote, so the id becomes *FIELD.
            pln = pln.Insert(pln.IndexOf("id=\"FIELD\"") + 4, "*");
            task.Clear();
            task.ParseFlightPlan(pln);
            // The marked FIELD becomes the start at index 0, and the next marked waypoint at index
            // 4 becomes the finish.
            Assert.Equal(0, task.StartWPIndex);
            Assert.Equal(4, task.FinishWPIndex);
            Assert.Equal(0, task.NextWPIndex);
        }

        [Fact]
        public void TheSimbriefButtonLoadsThePlanOfTheSimbriefUser()
        {
            using (var simbrief = new Stub("simbrief.py"))
            {
                // Reset points the Simbrief URL at the python server.
                TestEnv.Reset(simbrief.URL);
                var form = new MainForm();
                form.Show();
                form.tracker.SimbriefId = "annaglider";
                // The button's lookup completes asynchronously, so WaitFor runs window messages
                // until the task name shows.
                TestEnv.Call(form, "btnTaskSimbrief_Click", null, null);
                TestEnv.WaitFor(() => TaskText(form).Contains("SampleTask"));
                Assert.Contains("Task: SampleTask", TaskText(form));

                // For an unknown user, no plan loads and a message goes to the events list
                // instead.
                form.tracker.SimbriefId = "nobody";
                var events = TestEnv.Field<ListBox>(form, "lbTaskEvents");
                TestEnv.Call(form, "btnTaskSimbrief_Click", null, null);
                TestEnv.WaitFor(() => events.Items.Count > 0);
                form.Close();
                Assert.Equal("No Simbrief flight plan for nobody", events.Items[0]);
            }
        }

        [Fact]
        public void TheGroupTaskIsDownloadedIntoTheTaskFolderAndTheSimFolders()
        {
            using (var server = new Stub("groupserver.py"))
            {
                string folder = TestEnv.Reset(server.URL);
                var form = new MainForm();
                // The group secret has to be set on the server before the upload with that secret
                // returns "TRUE".
                Assert.Equal("TRUE", form.setGroupSecret("TEAM", "secret1"));
                Assert.Equal("TRUE", form.uploadTask(Pln, Wpr, true, "secret1"));
                form.Show();
                // The download completes asynchronously; WaitFor runs window messages until the
                // task shows.
                TestEnv.Call(form, "btnTaskDownload_Click", null, null);
                TestEnv.WaitFor(() => TaskText(form).Contains("SampleTask"));
                form.Close();
                // A task fetched from the server counts as loaded but not local.
                Assert.True(form.tracker.IsTaskLoaded);
                Assert.False(form.tracker.IsTaskLocal);
                // The plan, the weather preset and a .txt file all land in the task's subfolder.
                foreach (string ext in new[] { ".pln", ".wpr", ".txt" })
                {
                    Assert.True(File.Exists(Path.Combine(folder, "SampleTask", "SampleTask" + ext)));
                }
                // The plan and the preset are also copied into the sim's folders; Reset creates
                // the weather preset folder beforehand.
                Assert.True(File.Exists(Path.Combine(Sim.FolderLocalstate, "SampleTask.pln")));
                Assert.True(File.Exists(Path.Combine(Sim.FolderWeatherPreset, "SampleTask.wpr")));
            }
        }

        [Fact]
        public void TheServerStatusTellsWhetherGroupAndTaskExistAndAKeptTaskIsOnlyReplacedWhenForced()
        {
            using (var server = new Stub("groupserver.py"))
            {
                var tracker = TestEnv.NewTracker(server.URL);
                // Fetching a task fails while the server has no group and no task.
                Assert.False(tracker.GetTaskFromServer(false));
                tracker.CheckServerStatus();
                Assert.False(tracker.IsServerGroupExists);
                tracker.SetGroupToServer("secret1");
                tracker.CheckServerStatus();
                Assert.True(tracker.IsServerGroupExists);
                Assert.False(tracker.IsServerTaskExists);
                // The secret goes to the server as the MD5 hash made by Encryption.CreateMD5Hash.
                tracker.SetTaskToServer(new TrackerTaskItem { TASK = "SampleTask", TASKDATA = File.ReadAllText(Pln), SECRET = Encryption.CreateMD5Hash("secret1") });
                tracker.CheckServerStatus();
                Assert.True(tracker.IsServerTaskExists);

                // A different file is placed where the task would be saved, to see when a download
                // replaces it.
                string kept = Path.Combine(tracker.TaskFolder, "SampleTask", "SampleTask.pln");
                Directory.CreateDirectory(Path.GetDirectoryName(kept));
                File.WriteAllText(kept, "<kept/>");
                // Without force, the download reports success and leaves the existing file alone.
                Assert.True(tracker.GetTaskFromServer(false));
                Assert.Equal("<kept/>", File.ReadAllText(kept));
                // With force, the existing file is overwritten with the server's plan.
                Assert.True(tracker.GetTaskFromServer(true));
                Assert.Equal(File.ReadAllText(Pln), File.ReadAllText(kept));
            }
        }

        [Fact]
        public void AnUploadNeedsTheGroupSecretAndFilesNoLargerThanAllowed()
        {
            using (var server = new Stub("groupserver.py"))
            {
                TestEnv.Reset(server.URL);
                var form = new MainForm();
                form.Show();
                form.setGroupSecret("TEAM", "secret1");
                // A wrong secret is answered with "FALSESECRET".
                Assert.Equal("FALSESECRET", form.uploadTask(Pln, "", false, "wrong12"));
                Assert.Equal("TRUE", form.uploadTask(Pln, "", false, "secret1"));
                // An UPLOAD command through processSetTask gives the secret as plain text.
                Assert.Equal("TRUE", form.tracker.processSetTask(new JObject { ["CMD"] = "UPLOAD", ["TASK"] = "SampleTask",
                    ["TASKDATA"] = File.ReadAllText(Pln), ["SECRET"] = "secret1" }.ToString()));
                // With the size limit at 100 bytes, the sample plan is too large and the upload is
                // refused with a message.
                form.tracker.maxFileSize = 100;
                Assert.Equal("A file is missing or larger than 100 bytes", form.uploadTask(Pln, "", false, "secret1"));
                form.Close();
            }
        }

        [Fact]
        public void TheGroupSecretIsSetOnTheServerAndKeptEncryptedForTheGroup()
        {
            using (var server = new Stub("groupserver.py"))
            {
                TestEnv.Reset(server.URL);
                using (var form = new MainForm())
                {
                    var secret = TestEnv.Field<TextBox>(form, "txtSecret");
                    // A three-character secret is refused before anything is sent, because at
                    // least 6 are needed.
                    secret.Text = "abc";
                    TestEnv.Call(form, "btnSetSecret_Click", null, null);
                    Assert.StartsWith("The secret needs at least 6", TestEnv.Field<Label>(form, "lblSecretResult").Text);

                    Assert.Equal("TRUE", form.setGroupSecret("CLUB", "secret1"));
                    // Once the group has a secret, setting a different one is refused.
                    Assert.Equal("FALSESECRET", form.setGroupSecret("CLUB", "other12"));
                    // Group.GetSecret returns the secret in plain text.
                    Assert.Equal("secret1", Group.GetSecret("CLUB"));
                    using (var key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\TALTANOR\Groups"))
                    {
                        // The secret is stored under the Groups key, but no stored value equals
                        // the plain text.
                        Assert.DoesNotContain("secret1", key.GetValueNames().Select(name => key.GetValue(name).ToString()));
                    }
                    // Typing a known group name fills the secret box with that group's stored
                    // secret.
                    TestEnv.Field<TextBox>(form, "txtGroup").Text = "CLUB";
                    Assert.Equal("secret1", secret.Text);
                }
            }
        }

        [Fact]
        public void TheTaskPlannerIsPointedAtTheTaskThisProgramServes()
        {
            TestEnv.Reset();
            using (var form = new MainForm())
            {
                form.tracker.GetTaskFromLocal(Pln);
                // The planner URL is the planner's base URL followed by a localhost URL for the
                // task that this program serves.
                string url = form.b21PlannerURL();
                Assert.StartsWith(form.tracker.HttpB21TaskPlannerURL + "http://localhost:", url);
                WebSrv.Start(form.tracker);
                try
                {
                    // With the planner prefix removed, the rest is a URL on the local web server,
                    // and it serves the loaded plan text.
                    Assert.Equal(File.ReadAllText(Pln), TestEnv.Get(url.Substring(form.tracker.HttpB21TaskPlannerURL.Length)));
                }
                finally
                {
                    WebSrv.Stop();
                }
            }
        }
    }
}
