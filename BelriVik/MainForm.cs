/*
 * The main window. It creates the Tracker, restores and saves its position, runs the local web
 * server, connects to the simulator through SimConnect and hands each sample to the Tracker,
 * sends the own aircraft to the group server every CurrentIntervalSeconds and lists the group it
 * returns. The Task tab loads and follows the active task and uploads one to the group, the WSG
 * tab hosts WSGTab, and the Settings page edits what SaveConfig writes. Server calls run off the
 * UI thread; their results are shown on it.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.FlightSimulator.SimConnect;

namespace BelriVik
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Created in the constructor and handed to WebSrv.Start, WSGTab and the server calls;
        /// every show method reads what it currently holds.
        /// </summary>
        internal Tracker tracker;
        internal WSGTab wsgTab;
        /// <summary>
        /// Null means no connection: simTimer_Tick connects when it finds null, and closeSim
        /// disposes the object and sets it back to null.
        /// </summary>
        private SimConnect simConnect = null;

        /// <summary>
        /// Each enum has a single member, used as the ID of the data definition and of the request,
        /// so the two calls in simTimer_Tick and connectSim refer to the same definition.
        /// </summary>
        enum SimDefinition { Aircraft }
        enum SimRequest { Aircraft }

        /// <summary>
        /// SimConnect variables and units of AircraftDataStruct's fields, in its order; a null unit
        /// is a 256-character string.
        /// </summary>
        static readonly string[,] simVars =
        {
            { "TITLE", null }, { "ATC MODEL", null }, { "PLANE HEADING DEGREES TRUE", "degrees" },
            { "PLANE LONGITUDE", "degrees" }, { "PLANE LATITUDE", "degrees" }, { "AIRSPEED INDICATED", "meters per second" },
            { "AIRSPEED TRUE", "meters per second" }, { "GROUND VELOCITY", "meters per second" }, { "PLANE TOUCHDOWN NORMAL VELOCITY", "meters per second" },
            { "VERTICAL SPEED", "meters per second" }, { "AMBIENT WIND DIRECTION", "degrees" }, { "AMBIENT WIND VELOCITY", "meters per second" },
            { "PLANE ALTITUDE", "meters" }, { "PLANE ALT ABOVE GROUND", "meters" }, { "FLAPS HANDLE INDEX", "number" },
            { "SIM ON GROUND", "bool" }, { "TOTAL WEIGHT", "kilograms" }, { "L:B21_MC", "meters per second" },
            { "SPOILERS HANDLE POSITION", "percent" }, { "IS SLEW ACTIVE", "bool" }, { "GENERAL ENG COMBUSTION:1", "bool" }
        };

        public MainForm()
        {
            InitializeComponent();
            tracker = new Tracker();
            // Only a positive stored width and height restore the window; otherwise the designer's
            // start position applies. StartPosition must be Manual for the Bounds location to be
            // used when the form is first shown.
            if (tracker.MainFormWidth > 0 && tracker.MainFormHeight > 0)
            {
                StartPosition = FormStartPosition.Manual;
                Bounds = new Rectangle(tracker.MainFormX, tracker.MainFormY, tracker.MainFormWidth, tracker.MainFormHeight);
            }
            // WSG downloads go into a WSGTasks folder under the task folder as it stands at
            // startup.
            wsgTab = new WSGTab(tracker.wsg) { Dock = DockStyle.Fill };
            wsgTab.setDownloadFolder(Path.Combine(tracker.TaskFolder, "WSGTasks"));
            wsgTab.WSGTaskSelected += wsgTab_WSGTaskSelected;
            tabWSG.Controls.Add(wsgTab);
            // Index 0 makes the control the last to dock, so Fill takes only the space the tab's
            // other docked controls leave.
            tabWSG.Controls.SetChildIndex(wsgTab, 0);
            // The logged name is whatever NextWP returns when the handler runs.
            tracker.TaskWaypointSuccess += (s, e) => lbTaskEvents.Items.Add(DateTime.Now.ToString("HH:mm:ss") + " passed: " + tracker.ActiveTask.NextWP().Name);
            tracker.TaskWaypointMissed += (s, e) => lbTaskEvents.Items.Add(DateTime.Now.ToString("HH:mm:ss") + " missed: " + tracker.ActiveTask.NextWP().Name);
            tracker.TaskRefresh += tracker_TaskRefresh;
            // The settings controls are filled from the loaded configuration before the first
            // display; showTask shows "No task loaded" unless the tracker already holds a
            // non-empty task.
            showSettings();
            showTask();
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            // The web server starts before the timers. simTimer begins at IntervalSim; when no sim
            // answers, the first tick's closeSim slows it to IntervalWaitforSim. checkServer fills
            // the status line without waiting for the first send.
            WebSrv.Start(tracker);
            simTimer.Interval = tracker.IntervalSim;
            simTimer.Start();
            sendTimer.Start();
            checkServer();
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Both timers stop first so no tick reconnects or sends after closeSim, which also
            // records ConnectionLost when a connection was open.
            simTimer.Stop();
            sendTimer.Stop();
            closeSim();
            // When maximized or minimized, RestoreBounds gives the normal-state rectangle, so the
            // saved bounds are those of the normal window and not of the maximized or minimized
            // state.
            Rectangle bounds = WindowState == FormWindowState.Normal ? Bounds : RestoreBounds;
            tracker.MainFormX = bounds.X;
            tracker.MainFormY = bounds.Y;
            tracker.MainFormWidth = bounds.Width;
            tracker.MainFormHeight = bounds.Height;
            tracker.SaveConfig();
            WebSrv.Stop();
        }

        /// <summary>
        /// Runs a server call on the thread pool and shows its result on the UI thread.
        /// </summary>
        private void runOffUI<T>(Func<T> work, Action<T> done)
        {
            // work runs on a pool thread and must not touch controls; done runs on the UI thread
            // through BeginInvoke, so it may. Callers therefore copy control values into locals
            // before calling.
            System.Threading.ThreadPool.QueueUserWorkItem(_ =>
            {
                T result = work();
                try { BeginInvoke((Action)(() => done(result))); }
                catch (InvalidOperationException) { } // the window closed meanwhile
            });
        }

        #region Simulator

        /// <summary>
        /// Asks for the user aircraft and takes what the sim sent. While no sim runs, connecting
        /// throws and the next try comes after IntervalWaitforSim.
        /// </summary>
        internal void simTimer_Tick(object sender, EventArgs e)
        {
            // Any exception from connecting, requesting or receiving ends in closeSim, so the next
            // attempt comes one IntervalWaitforSim later with a fresh connection.
            try
            {
                // The request and its answer happen in the same tick: ReceiveMessage runs the
                // handlers, which either pass the sample to the tracker or, on the quit message,
                // close the connection.
                if (simConnect == null) connectSim();
                simConnect?.RequestDataOnSimObjectType(SimRequest.Aircraft, SimDefinition.Aircraft, 0, SIMCONNECT_SIMOBJECT_TYPE.USER);
                simConnect?.ReceiveMessage();
            }
            catch (Exception ex)
            {
                Log.AddDebug("SimConnect: " + ex.Message);
                closeSim();
            }
            // Runs after success and failure alike, so the status line follows every connection
            // change.
            showStatus();
        }

        private void connectSim()
        {
            // When the constructor throws, simConnect stays null, so closeSim in the catch records
            // nothing and only resets the flag and the interval.
            simConnect = new SimConnect("BelriVik", Handle, 0, null, 0);
            // One definition entry per simVars row, in array order; the sim fills
            // AircraftDataStruct by position, so rows and struct fields must stay in the same
            // order. For example, the first row, with a null unit, becomes STRING256, and the
            // third becomes FLOAT64.
            for (int i = 0; i < simVars.GetLength(0); i++)
            {
                simConnect.AddToDataDefinition(SimDefinition.Aircraft, simVars[i, 0], simVars[i, 1], simVars[i, 1] == null ? SIMCONNECT_DATATYPE.STRING256 : SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
            }
            simConnect.RegisterDataDefineStruct<AircraftDataStruct>(SimDefinition.Aircraft);
            // IsSimOnline turns true only when the open message arrives, not when the constructor
            // returns, so sendTimer sends nothing before the sim has answered.
            simConnect.OnRecvOpen += (s, data) =>
            {
                Sim.SetVersion(data.dwApplicationVersionMajor);
                tracker.IsSimOnline = true;
            };
            simConnect.OnRecvQuit += (s, data) => closeSim();
            // dwData[0] is the single user aircraft that was asked for; the cast relies on the
            // struct registered just above. Each sample also refreshes the task text.
            simConnect.OnRecvSimobjectDataBytype += (s, data) =>
            {
                tracker.UpdateActiveFlight((AircraftDataStruct)data.dwData[0]);
                showTask();
            };
            // Resets the timer to the sim rate after a wait, during which closeSim had set
            // IntervalWaitforSim.
            simTimer.Interval = tracker.IntervalSim;
        }

        /// <summary>
        /// A lost connection ends an open recording; then the sim is waited for again.
        /// </summary>
        private void closeSim()
        {
            // Only a connection that actually existed records ConnectionLost, so repeated failed
            // attempts while waiting for the sim write nothing to the recorder.
            if (simConnect != null)
            {
                simConnect.Dispose();
                simConnect = null;
                Recorder.Add(tracker.ActiveFlight, TrackEvent.ConnectionLost);
            }
            tracker.IsSimOnline = false;
            simTimer.Interval = tracker.IntervalWaitforSim;
        }

        #endregion

        #region Group

        private void sendTimer_Tick(object sender, EventArgs e)
        {
            // The interval is re-read on every tick, so a change of CurrentIntervalSeconds takes
            // effect from the next tick; 5 seconds gives 5000 ms. While offline, only this reset
            // happens.
            sendTimer.Interval = tracker.CurrentIntervalSeconds * 1000;
            if (!tracker.IsSimOnline) return;
            // A null or empty reply keeps the group as it was, but the list is still redrawn.
            runOffUI(() => tracker.SendDataToServerJson(tracker.ActiveFlight), reply =>
            {
                if (!string.IsNullOrEmpty(reply)) tracker.UpdateActiveFlights(reply);
                showGroup();
            });
        }

        /// <summary>
        /// The group's values come in the server's units (nm, ft, kts, m/s) and are shown in the
        /// units chosen in the settings.
        /// </summary>
        private void showGroup()
        {
            // The list is rebuilt from scratch on each call; BeginUpdate and EndUpdate keep it
            // from repainting once per added item.
            lvGroup.BeginUpdate();
            lvGroup.Items.Clear();
            foreach (TrackerItem item in tracker.ActiveGroup.ITEMS)
            {
                // Dividing by a one-unit conversion undoes it, so DIS in nm becomes metres and GS
                // in knots becomes km/h, and MSL goes from feet to metres; VS goes through
                // unchanged, since the server already sends m/s.
                lvGroup.Items.Add(new ListViewItem(new[] { item.NAME, item.AC, tracker.DistanceValueText(item.DIS / Nav.MToNm(1)),
                    tracker.AltitudeValueText(Nav.ftToM(item.MSL)), tracker.SpeedValueText(item.GS / Nav.KphToKn(1)), tracker.ClimbValueText(item.VS) }));
            }
            lvGroup.EndUpdate();
            showStatus();
        }

        private void showStatus()
        {
            // The web part shows the port only while the server runs; interval and latency come as
            // the tracker last set them.
            lblStatus.Text = "Sim " + (tracker.IsSimOnline ? "online" : "offline")
                + " | Server " + (tracker.IsServerOnline ? "online" : "offline")
                + " | Group " + tracker.GroupName + (tracker.IsServerGroupExists ? "" : " (not on server)")
                + " | Task " + (tracker.IsServerTaskExists ? "on server" : "none")
                + " | Web " + (tracker.IsWebSrvRunning ? ":" + tracker.httpPort : "stopped")
                + " | " + tracker.CurrentIntervalSeconds + " s | " + tracker.CurrentLatency + " ms";
        }

        private void checkServer()
        {
            // The returned value is ignored; only the flags CheckServerStatus sets on the tracker
            // appear, through showStatus.
            runOffUI(() => tracker.CheckServerStatus(), result => showStatus());
        }

        #endregion

        #region Task

        private void showTask()
        {
            // Also runs after every sim sample, so the distances refresh at the IntervalSim rate;
            // a loaded but empty task counts as none.
            Task task = tracker.ActiveTask;
            if (!tracker.IsTaskLoaded || task.IsEmpty)
            {
                txtTask.Text = "No task loaded";
                return;
            }
            txtTask.Text = "Task: " + task.Name + Environment.NewLine
                + "Next waypoint: " + task.NextWP().Name + Environment.NewLine
                + "Distance to next waypoint: " + tracker.DistanceValueText(task.DistanceAircraftToNextWP()) + Environment.NewLine
                + "Distance to finish: " + tracker.DistanceValueText(task.DistanceAircraftToFinish()) + Environment.NewLine
                + (task.IsFinished ? "Finished" : task.IsStarted ? "Started" : "Not started");
        }

        private void tracker_TaskRefresh(object sender, EventArgs e)
        {
            // The flag is read when the event fires; BeginInvoke queues the control updates onto
            // the UI thread, so the handler works from whichever thread raises TaskRefresh.
            bool isGroupFromAPI = tracker.IsSetGroupFromAPI;
            BeginInvoke((Action)(() =>
            {
                if (isGroupFromAPI) txtGroup.Text = tracker.GroupName;
                lbTaskEvents.Items.Clear();
                showTask();
            }));
        }

        private void btnTaskOpen_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = "Flight plan (*.pln)|*.pln" })
            {
                // A cancelled dialog changes nothing; a failed load logs one line, and the task
                // text is still refreshed.
                if (dialog.ShowDialog() != DialogResult.OK) return;
                lbTaskEvents.Items.Clear();
                if (!tracker.GetTaskFromLocal(dialog.FileName)) lbTaskEvents.Items.Add("Failed to load " + dialog.FileName);
                showTask();
            }
        }

        private void btnTaskSimbrief_Click(object sender, EventArgs e)
        {
            // Cleared on the UI thread before the background fetch; a false result adds a single
            // line.
            lbTaskEvents.Items.Clear();
            runOffUI(() => tracker.GetTaskFromSimbrief(tracker.SimbriefId), ok =>
            {
                if (!ok) lbTaskEvents.Items.Add("No Simbrief flight plan for " + tracker.SimbriefId);
                showTask();
            });
        }

        private void btnServerCheck_Click(object sender, EventArgs e)
        {
            checkServer();
        }

        private void btnTaskDownload_Click(object sender, EventArgs e)
        {
            lbTaskEvents.Items.Clear();
            // The checkbox is read here, on the UI thread, because the work runs on a pool thread.
            bool force = chkTaskForce.Checked;
            runOffUI(() => tracker.GetTaskFromServer(force), ok =>
            {
                if (!ok) lbTaskEvents.Items.Add("No task of group " + tracker.GroupName + " loaded");
                showTask();
            });
        }

        private void btnTaskB21_Click(object sender, EventArgs e)
        {
            Process.Start(b21PlannerURL());
        }

        internal string b21PlannerURL()
        {
            return tracker.HttpB21TaskPlannerURL + "http://localhost:" + tracker.httpPort + "/activetaskpln";
        }

        private void btnUploadPln_Click(object sender, EventArgs e)
        {
            txtUploadPln.Text = chooseFile("Flight plan (*.pln)|*.pln", txtUploadPln.Text);
        }

        private void btnUploadWpr_Click(object sender, EventArgs e)
        {
            txtUploadWpr.Text = chooseFile("Weather preset (*.wpr)|*.wpr", txtUploadWpr.Text);
        }

        private static string chooseFile(string filter, string current)
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = filter })
            {
                // A cancelled dialog keeps the current path.
                return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : current;
            }
        }

        private void btnUpload_Click(object sender, EventArgs e)
        {
            // All inputs are copied from the controls here, because uploadTask runs off the UI
            // thread.
            string pln = txtUploadPln.Text, wpr = txtUploadWpr.Text, secret = txtSecret.Text;
            bool withInfo = chkUploadInfo.Checked;
            lblUpload.Text = "Uploading...";
            runOffUI(() => uploadTask(pln, wpr, withInfo, secret), reply => lblUpload.Text = reply);
        }

        /// <summary>
        /// Uploads a .pln, a .wpr where one is given and the .txt beside the .pln where asked for,
        /// with the group secret as its MD5 hash; returns the server's reply.
        /// </summary>
        internal string uploadTask(string pln, string wpr, bool withInfo, string secret)
        {
            // Stops before reading anything when the .pln fails checkSize, or when a weather file
            // is given and fails it; an empty wpr skips its check.
            if (!tracker.checkSize(pln) || (wpr != "" && !tracker.checkSize(wpr)))
            {
                return "A file is missing or larger than " + tracker.maxFileSize + " bytes";
            }
            TrackerTaskItem item = new TrackerTaskItem();
            item.CMD = TrackerTaskCmd.UPLOAD.ToString();
            // Names are the file names without extension: C:\t\Alps.pln gives "Alps".
            item.TASK = Path.GetFileNameWithoutExtension(pln);
            item.TASKDATA = File.ReadAllText(pln);
            if (wpr != "")
            {
                item.WEATHER = Path.GetFileNameWithoutExtension(wpr);
                item.WEATHERDATA = File.ReadAllText(wpr);
            }
            // The info file sits beside the plan with .txt instead of .pln, so Alps.pln gives
            // Alps.txt; when it fails checkSize, the upload goes on without it and without a
            // message.
            string info = Path.ChangeExtension(pln, ".txt");
            if (withInfo && tracker.checkSize(info)) item.TASKINFO = File.ReadAllText(info);
            item.SECRET = Encryption.CreateMD5Hash(secret);
            return tracker.SetTaskToServer(item);
        }

        #endregion

        #region WSG

        private void tabs_SelectedIndexChanged(object sender, EventArgs e)
        {
            // WSGTab is told each time its tab becomes selected.
            if (tabs.SelectedTab == tabWSG) wsgTab.wsgTabSelected();
        }

        /// <summary>
        /// The event's group becomes the group, its .pln the active task; with copying on, the
        /// .pln and .wpr go into the sim folders where they are not yet.
        /// </summary>
        internal void wsgTab_WSGTaskSelected(object sender, WSGEventArgs e)
        {
            // A blank group name keeps the current group. The task is loaded whether or not
            // copying is on, and the result of GetTaskFromLocal is not checked.
            if (!string.IsNullOrWhiteSpace(e.GroupName))
            {
                tracker.GroupName = e.GroupName;
                txtGroup.Text = e.GroupName;
            }
            lbTaskEvents.Items.Clear();
            tracker.GetTaskFromLocal(e.PLNFilePath);
            if (tracker.IsCopyTaskFilesToSimFolder)
            {
                // The target folders follow the version reported when the sim answered; a file
                // already present there is never overwritten.
                copyIntoFolder(e.PLNFilePath, Sim.FolderLocalstate);
                copyIntoFolder(e.WPRFilePath, Sim.FolderWeatherPreset);
            }
            lnkWSGEvent.Text = e.EventURL;
            showTask();
            // Refreshes the server flags, since the group may have just changed.
            checkServer();
        }

        private static void copyIntoFolder(string file, string folder)
        {
            try
            {
                // Exceptions are logged and not rethrown, so a failed copy does not stop the task
                // from being shown.
                string target = Path.Combine(folder, Path.GetFileName(file));
                if (!string.IsNullOrEmpty(file) && !File.Exists(target)) File.Copy(file, target);
            }
            catch (Exception ex)
            {
                Log.AddError(ex, "copy to sim folder", file);
            }
        }

        private void lnkWSGEvent_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // An empty link text opens nothing.
            if (lnkWSGEvent.Text != "") Process.Start(lnkWSGEvent.Text);
        }

        #endregion

        #region Settings

        private void showSettings()
        {
            // Mirrors btnSave_Click field by field, so a setting added to one must be added to the
            // other.
            txtPilotName.Text = tracker.PilotName;
            txtPilotID.Text = tracker.PilotID;
            txtGroup.Text = tracker.GroupName;
            txtServerURL.Text = tracker.httpURL;
            txtPort.Text = tracker.httpPort.ToString();
            txtTaskFolder.Text = tracker.TaskFolder;
            txtSimbriefId.Text = tracker.SimbriefId;
            txtSimbriefURL.Text = Simbrief.BaseURL;
            txtWSGURL.Text = WSG.wsgServer;
            chkAltitudeImperial.Checked = tracker.IsAltitudeImperial;
            chkDistanceImperial.Checked = tracker.IsDistanceImperial;
            chkSpeedImperial.Checked = tracker.IsSpeedImperial;
            chkClimbImperial.Checked = tracker.IsClimbImperial;
            chkNoTactical.Checked = tracker.IsSendNoTacticalData;
            chkCopyToSim.Checked = tracker.IsCopyTaskFilesToSimFolder;
            chkRecorder.Checked = tracker.IsFlightRecorder;
        }

        /// <summary>
        /// Saves through SaveConfig and reads the settings back, so the files and folders that
        /// follow the task folder are set anew; with neither pilot name nor ID nothing is saved
        /// and the saved settings come back.
        /// </summary>
        internal void btnSave_Click(object sender, EventArgs e)
        {
            // The old port and group are kept so the actions after saving run only for what
            // changed.
            int port = tracker.httpPort;
            string group = tracker.GroupName;
            tracker.PilotName = txtPilotName.Text.Trim();
            tracker.PilotID = txtPilotID.Text.Trim();
            tracker.GroupName = txtGroup.Text.Trim();
            tracker.httpURL = txtServerURL.Text.Trim();
            // Text that is not a number keeps the old port, and showSettings then shows that port
            // again.
            if (int.TryParse(txtPort.Text, out int newPort)) tracker.httpPort = newPort;
            tracker.TaskFolder = txtTaskFolder.Text.Trim();
            tracker.SimbriefId = txtSimbriefId.Text.Trim();
            Simbrief.BaseURL = txtSimbriefURL.Text.Trim();
            WSG.wsgServer = txtWSGURL.Text.Trim();
            tracker.IsAltitudeImperial = chkAltitudeImperial.Checked;
            tracker.IsDistanceImperial = chkDistanceImperial.Checked;
            tracker.IsSpeedImperial = chkSpeedImperial.Checked;
            tracker.IsClimbImperial = chkClimbImperial.Checked;
            tracker.IsSendNoTacticalData = chkNoTactical.Checked;
            tracker.IsCopyTaskFilesToSimFolder = chkCopyToSim.Checked;
            tracker.IsFlightRecorder = chkRecorder.Checked;
            tracker.SaveConfig();
            tracker.LoadConfig();
            showSettings();
            // The web server is restarted on the new port only when the port changed and the
            // server was running.
            if (tracker.httpPort != port && tracker.IsWebSrvRunning) WebSrv.Start(tracker);
            if (tracker.GroupName != group) checkServer();
            showGroup();
        }

        private void txtGroup_TextChanged(object sender, EventArgs e)
        {
            // Shows the secret stored for the typed group, or an empty box when none is stored.
            txtSecret.Text = Group.GetSecret(txtGroup.Text.Trim()) ?? "";
        }

        private void btnSetSecret_Click(object sender, EventArgs e)
        {
            string group = txtGroup.Text.Trim(), secret = txtSecret.Text;
            // The length is checked here, before any server call.
            if (secret.Length < Tracker.SecretPhraseMinSize)
            {
                lblSecretResult.Text = "The secret needs at least " + Tracker.SecretPhraseMinSize + " characters";
                return;
            }
            lblSecretResult.Text = "Setting...";
            runOffUI(() => setGroupSecret(group, secret), reply =>
            {
                lblSecretResult.Text = reply;
                showStatus();
            });
        }

        /// <summary>
        /// Sets the group's secret on the server; on TRUE it is kept for the group.
        /// </summary>
        internal string setGroupSecret(string group, string secret)
        {
            // Runs on a pool thread; it switches the tracker's group before setting the secret,
            // and CheckServerStatus afterwards updates the flags that showStatus shows in the
            // completion callback.
            tracker.GroupName = group;
            string reply = tracker.SetGroupToServer(secret);
            // Only an exact HttpTrue reply stores the secret locally; any other reply is returned
            // as the message shown.
            if (reply == tracker.HttpTrue) Group.Add(group, secret);
            tracker.CheckServerStatus();
            return reply;
        }

        #endregion
    }
}
