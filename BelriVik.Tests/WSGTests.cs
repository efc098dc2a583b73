/*
 * Tests the WSG class and the WSG tab of the window. A python server, wesimglide.py, supplies the
 * event list and the task packages. The tests list events, select one or type a task number,
 * download its package, and turn it into the tracker's task, group and event link. The last test
 * passes a package on the command line and checks that it is unpacked without leaving the target
 * folder.
 */
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;
using Xunit;

namespace BelriVik.Tests
{
    public class WSGTests
    {
        /// <summary>
        /// The event link written into the package's .dph file and expected back from the
        /// selection.
        /// </summary>
        const string EventLink = "https://wesimglide.example/events/7";

        /// <summary>
        /// A package as the WeSimGlide site sends it: the task's .pln and .wpr and a .dph with the
        /// event link, and one entry that points outside the folder it is extracted into.
        /// </summary>
        static string Package(string folder)
        {
            // The package is a zip file with the .dphx extension, and its name contains a space.
            string package = Path.Combine(folder, "Evening Task.dphx");
            using (ZipArchive zip = ZipFile.Open(package, ZipArchiveMode.Create))
            {
                zip.CreateEntryFromFile(Path.Combine(TestEnv.Stubs, "SampleTask.pln"), "SampleTask.pln");
                zip.CreateEntryFromFile(Path.Combine(TestEnv.Stubs, "SampleTask.wpr"), "SampleTask.wpr");
                // This entry name leads one folder up, so unpacking it unchanged would write
                // outside the target folder.
                zip.CreateEntryFromFile(Path.Combine(TestEnv.Stubs, "SampleTask.pln"), "../Outside.pln");
                using (var writer = new StreamWriter(zip.CreateEntry("SampleTask.dph").Open()))
                {
                    // The .dph file is XML, and the event link is in its URLGroupEventPost
                    // element.
                    writer.Write("<DPHX><URLGroupEventPost>" + EventLink + "</URLGroupEventPost></DPHX>");
                }
            }
            return package;
        }

        [Fact]
        public void APickedEventIsDownloadedAndBecomesTheTaskAndTheGroup()
        {
            using (var site = new Stub("wesimglide.py"))
            {
                string folder = TestEnv.Reset(site.URL);
                using (var form = new MainForm())
                {
                    var tab = form.wsgTab;
                    // Selecting the tab loads the event list from the server, which has two
                    // events.
                    tab.wsgTabSelected();
                    var events = TestEnv.Field<ListBox>(tab, "lbWSGEvents");
                    Assert.Equal(2, events.Items.Count);
                    // Picking the first event fills in its task number 1001 and its details,
                    // including the group.
                    events.SelectedIndex = 0;
                    Assert.Equal("1001", TestEnv.Field<TextBox>(tab, "txtWSGTaskID").Text);
                    Assert.Contains("Group: TEAMSOAR", TestEnv.Field<TextBox>(tab, "lblWSGTaskDetails").Text);
                    // Download and set makes the event's group the tracker's group, loads the task
                    // and copies the plan and preset into the sim folders.
                    TestEnv.Call(tab, "btnWSGDownloadAndSet_Click", null, null);
                    Assert.Equal("TEAMSOAR", form.tracker.GroupName);
                    Assert.True(form.tracker.IsTaskLoaded);
                    Assert.Equal("SampleTask", form.tracker.ActiveTask.Name);
                    Assert.True(File.Exists(Path.Combine(Sim.FolderLocalstate, "SampleTask.pln")));
                    Assert.True(File.Exists(Path.Combine(Sim.FolderWeatherPreset, "SampleTask.wpr")));
                    Assert.Equal("https://wesimglide.example/events/1001", TestEnv.Field<LinkLabel>(form, "lnkWSGEvent").Text);

                    // The downloaded package stays in WSGTasks/TempDPHX, named WSG plus the task
                    // number.
                    string temp = Path.Combine(folder, "WSGTasks", "TempDPHX");
                    Assert.True(File.Exists(Path.Combine(temp, "WSG1001.dphx")));
                    // The cleanup handler opens a window titled "WSG Files Cleanup". This timer
                    // checks the open windows every 100 ms and closes that one, so the handler can
                    // return and the test can go on.
                    var closer = new Timer { Interval = 100 };
                    closer.Tick += (s, e) =>
                    {
                        foreach (Form open in Application.OpenForms)
                        {
                            if (open.Text == "WSG Files Cleanup") { closer.Stop(); open.Close(); return; }
                        }
                    };
                    closer.Start();
                    TestEnv.Call(tab, "btnWSGCleanup_Click", null, null);
                    // After the cleanup, the temp folder is empty.
                    Assert.Empty(Directory.GetFileSystemEntries(temp));
                }
            }
        }

        [Fact]
        public void AnEventWithoutTaskCannotBeSelectedAndATypedNumberIsLookedUp()
        {
            using (var site = new Stub("wesimglide.py"))
            {
                TestEnv.Reset(site.URL);
                using (var form = new MainForm())
                {
                    var tab = form.wsgTab;
                    var id = TestEnv.Field<TextBox>(tab, "txtWSGTaskID");
                    var message = TestEnv.Field<Label>(tab, "lblWSGTaskFetchMessage");
                    var select = TestEnv.Field<Button>(tab, "btnWSGDownloadAndSet");
                    tab.wsgTabSelected();
                    // The second event has no task yet, so the ID shows "--" and the select button
                    // stays disabled.
                    TestEnv.Field<ListBox>(tab, "lbWSGEvents").SelectedIndex = 1;
                    Assert.Equal("--", id.Text);
                    Assert.Equal("Not yet published", message.Text);
                    Assert.False(select.Enabled);

                    // In manual mode, a typed number is looked up on the server.
                    TestEnv.Field<RadioButton>(tab, "optWSGManual").Checked = true;
                    id.Text = "1001";
                    TestEnv.Call(tab, "btnWSGManualTaskLoad_Click", null, null);
                    Assert.Equal("Available", message.Text);
                    Assert.StartsWith("SampleTask", TestEnv.Field<TextBox>(tab, "lblWSGTaskDetails").Text);
                    Assert.True(select.Enabled);
                    // Both an unknown number and a non-numeric one are reported as "Not found" and
                    // disable the button again.
                    id.Text = "999";
                    TestEnv.Call(tab, "btnWSGManualTaskLoad_Click", null, null);
                    Assert.Equal("Not found", message.Text);
                    Assert.False(select.Enabled);
                    id.Text = "12a";
                    TestEnv.Call(tab, "btnWSGManualTaskLoad_Click", null, null);
                    Assert.Equal("Not found", message.Text);
                    // 99999999999 is larger than the range of Int32; download and set with this
                    // number leaves no task loaded.
                    id.Text = "99999999999";
                    TestEnv.Call(tab, "btnWSGDownloadAndSet_Click", null, null);
                    Assert.False(form.tracker.IsTaskLoaded);
                }
            }
        }

        [Fact]
        public void APackageNamedAtTheStartIsSelectedWithoutADownload()
        {
            string folder = TestEnv.Reset();
            // The arguments look like a command line that names a package with wsgdphxfile=. WSG
            // copies the package into TempDPHX under the folder it is given and keeps its file
            // name.
            var wsg = new WSG(new[] { "BelriVik.exe", "wsgdphxfile=" + Package(folder) }, folder);
            Assert.Equal(Path.Combine(folder, "WSGTasks", "TempDPHX", "Evening Task.dphx"), wsg.DPHXFileInTemp);
            Assert.True(File.Exists(wsg.DPHXFileInTemp));

            var tab = new WSGTab(wsg);
            // The tab unpacks into the WSGTasks folder, which already holds the copied package.
            tab.setDownloadFolder(Path.Combine(folder, "WSGTasks"));
            WSGEventArgs selected = null;
            tab.WSGTaskSelected += (s, e) => selected = e;
            // The private method gets task number 42 and an empty string. No server is running,
            // and the package from the start is used.
            TestEnv.Call(tab, "getDPHXFileFromWSGAndProcessIt", 42, "");
            // The group name is built from WSG and the task number, and the event link is read
            // from the .dph file.
            Assert.Equal("WSG42", selected.GroupName);
            Assert.Equal(EventLink, selected.EventURL);
            Assert.True(File.Exists(selected.PLNFilePath));
            Assert.True(File.Exists(selected.WPRFilePath));
            // The "../Outside.pln" entry does not end up as a file in the temp folder.
            Assert.False(File.Exists(Path.Combine(folder, "WSGTasks", "TempDPHX", "Outside.pln")));
        }
    }
}
