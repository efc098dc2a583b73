/*
 * Holds the pilot's settings and the live flight, group and task state for a flight-tracking
 * client that reads simulator samples, posts reports to a web server and manages tasks.
 * UpdateActiveFlight turns each sample into ActiveFlight, advances the loaded task, records one
 * flight event and refreshes the group view. SendDataToServerJson posts an imperial-unit copy of a
 * record and adjusts the send interval from measured latency. UpdateActiveFlights replaces the
 * group from the server reply and writes it to disk. Tasks come from the server, a local .pln
 * file, Simbrief or an incoming SET command, and each loader attaches the waypoint handlers to the
 * new task. Settings round-trip through the current user's registry, and LoadConfig must run
 * before the task folder and derived file paths are used.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using Microsoft.Win32;
using BelriVik;
using Formatting = Newtonsoft.Json.Formatting;
using JsonSerializerSettings = Newtonsoft.Json.JsonSerializerSettings;

namespace BelriVik
{
    /// <summary>
    /// Most public fields are read and written directly by other code. ActiveFlight keeps metric
    /// values (meters, kph, kg), and conversion to imperial happens only when building the server
    /// payload or the group view.
    /// </summary>
    public class Tracker
    {
        /// <summary>
        /// Fallback group used whenever GroupName is empty in SaveConfig, GetGroupFromServer and
        /// GetTaskFromLocal.
        /// </summary>
        public const string DefaultGroup = "GLOBAL";
        public const int SecretPhraseMinSize = 6;
        public string Version = "0.0.0";
        /// <summary>
        /// Duration of the last HTTP send, failed or not. CurrentLatency exposes it in milliseconds
        /// and checkLatency compares it with the thresholds.
        /// </summary>
        TimeSpan currentLatency;
        /// <summary>
        /// Send interval in seconds. checkLatency keeps it between IntervalMinSeconds and
        /// IntervalMaxSeconds, and LoadConfig resets it to the configured minimum.
        /// </summary>
        int currentIntervalSeconds = 1;
        /// <summary>
        /// Previous simulator sample, kept by UpdateActiveFlight so that edge events such as
        /// take-off, touchdown, engine changes, slew and weight rises can be found by comparing it
        /// with the new sample.
        /// </summary>
        AircraftDataStruct PrevSimData;
        /// <summary>
        /// Folder name under the user's AppData, used when the configured TaskFolder does not
        /// exist.
        /// </summary>
        string appdataFolder { get; set; } = "TALTANOR-Tracker";
        /// <summary>
        /// Set by LoadConfig from the final TaskFolder. UpdateActiveFlights writes the group view
        /// to WhazzupFile and JsonFile.
        /// </summary>
        public string WhazzupFile { get; set; } = "";
        public string JsonFile { get; set; } = "";
        public string TaskFolder { get; set; } = "";
        /// <summary>
        /// These display switches are read only by the Value and ValueText helpers. The server
        /// payload is always built in feet, nautical miles, knots and pounds, whatever these are
        /// set to.
        /// </summary>
        public bool IsAltitudeImperial { get; set; } = true;
        public bool IsDistanceImperial { get; set; } = true;
        public bool IsClimbImperial { get; set; } = true;
        public bool IsSpeedImperial { get; set; } = true;
        /// <summary>
        /// When set, the flaps label, MacCready, weight, task average speed and total task distance
        /// are blanked or zeroed before sending.
        /// </summary>
        public bool IsSendNoTacticalData { get; set; } = false;
        public bool IsCopyTaskFilesToSimFolder { get; set; } = true;
        /// <summary>
        /// Set by CheckServerStatus. Online means the group request completed; the group and task
        /// flags follow from the returned item.
        /// </summary>
        public bool IsServerGroupExists { get; set; } = false;
        public bool IsServerTaskExists { get; set; } = false;
        public bool IsServerOnline { get; set; } = false;
        /// <summary>
        /// IsTaskLoaded gates all task processing in UpdateActiveFlight and the task fields of the
        /// send payload. IsTaskLocal marks a task that came from a file, Simbrief or a SET command,
        /// and it stops CheckServerStatus from clearing it.
        /// </summary>
        public bool IsTaskLoaded { get; set; } = false;
        public bool IsTaskLocal { get; set; } = false;
        public bool IsSimOnline { get; set; } = false;
        public bool IsWebSrvRunning { get; set; } = false;
        /// <summary>
        /// True only while processSetTask raises TaskRefresh after a SET command, so handlers can
        /// tell that the group name came from the API.
        /// </summary>
        public bool IsSetGroupFromAPI { get; set; } = false;
        /// <summary>
        /// Byte limit used by checkSize. A file of exactly this length still passes.
        /// </summary>
        public int maxFileSize = 1048576;
        public string SimbriefId = "";
        public bool IsFlightRecorder { get; set; } = false;
        public int CurrentIntervalSeconds => currentIntervalSeconds;
        /// <summary>
        /// The cast truncates, so 950.9 ms reads as 950.
        /// </summary>
        public int CurrentLatency => (int)currentLatency.TotalMilliseconds;

        public int MainFormX { get; set; }
        public int MainFormY { get; set; }
        public int MainFormWidth { get; set; }
        public int MainFormHeight { get; set; }

        /// <summary>
        /// Latency thresholds in milliseconds. Above thresholdMax the interval grows by one second,
        /// below thresholdMin it shrinks by one, and between the two it stays put.
        /// </summary>
        double thresholdMax = 950;
        double thresholdMin = 800;
        /// <summary>
        /// Bounds in seconds for currentIntervalSeconds. Only IntervalMinSeconds is persisted in
        /// the registry.
        /// </summary>
        public int IntervalMaxSeconds = 4;
        public int IntervalMinSeconds = 1;

        /// <summary>
        /// Counts sends since the last interval check; checkLatency acts on every tenth call.
        /// </summary>
        int latencyTick = 0;

        /// <summary>
        /// The current task in two forms. ActiveTaskItem is the transfer record holding the raw
        /// file text, and ActiveTask is the parsed task that tracks progress. The loaders clear or
        /// replace both together.
        /// </summary>
        public TrackerTaskItem ActiveTaskItem = new TrackerTaskItem();
        public Task ActiveTask = new Task("", "", "");
        public int IntervalWaitforSim = 5000; // ms
        public int IntervalSim = 500; // ms

        /// <summary>
        /// Base address. Each endpoint below is appended to it after a slash.
        /// </summary>
        public string httpURL = "https://www.glidetrack.example";
        
        /// <summary>
        /// Only httpSend is stored in the registry. SendDataToServerJson posts to httpSendJson.
        /// </summary>
        public string httpSend = "send2.php";
        public string httpSendJson = "sendj.php";
        string httpSendSetTask = "settask.php";
        string httpSendSetGroup = "setgroup.php";
        string httpSendGetTask = "gettask.php";
        string httpSendGetGroup = "getgroup.php";

        /// <summary>
        /// Reply tokens. HttpFalse is also the default return of the request helpers when a call
        /// fails, and JsonToTrackerData treats any payload containing it as empty.
        /// </summary>
        public string HttpFalse = "FALSE";
        public string HttpTrue = "TRUE";
        public string HttpFalseSecret = "FALSESECRET";
        public string HttpB21TaskPlannerURL = "https://xp-soaring.github.io/tasks/b21_task_planner/index.html?pln=";

        /// <summary>
        /// Copied into every outgoing record, and used to find the local pilot's own entry in the
        /// group list.
        /// </summary>
        public string PilotID = "";
        public string PilotName = "";
        public string GroupName = DefaultGroup;
        public string ServerName = "SOUTH EAST ASIA";
        /// <summary>
        /// Stored in the registry as httpPollPort. LoadConfig replaces a zero or negative stored
        /// value with this default.
        /// </summary>
        public int httpPort = 55055;

        /// <summary>
        /// The latest group view, rendered as Whazzup text and as JSON by insertActiveFlight. These
        /// placeholders remain until the first update.
        /// </summary>
        public string ResponseWhazzup = "Webserver is running, but no data!";
        public string ResponseJson = "Webserver is running, but no data!";
        /// <summary>
        /// Set for the duration of SendDataToServerJson's request. A send started while it is set
        /// returns an empty string at once.
        /// </summary>
        bool isRequestRunning = false;
        /// <summary>
        /// Timeout in milliseconds applied to every WebRequest made here.
        /// </summary>
        int requestTimeout = 5000;


        /// <summary>
        /// ActiveFlight is the local aircraft in internal units, refreshed by UpdateActiveFlight.
        /// ActiveGroup is the last group list from the server, with the local entry overridden.
        /// </summary>
        public TrackerItem ActiveFlight = new TrackerItem();
        public TrackerItems ActiveGroup = new TrackerItems();

        /// <summary>
        /// Created in the constructor from the command-line arguments and the resolved TaskFolder.
        /// </summary>
        public WSG wsg = null;

        /// <summary>
        /// LoadConfig runs first so that WSG receives the task folder after the AppData fallback
        /// has been applied. Any exception is logged and rethrown wrapped, so construction fails as
        /// a whole.
        /// </summary>
        public Tracker()
        {
            try
            {
                LoadConfig();
                wsg = new WSG(Environment.GetCommandLineArgs(), TaskFolder);
            }
            catch (Exception ex)
            {
                Log.AddError(ex);
                throw new Exception("Error at constructor BelriVik", ex);
            }
        }

        #region JSON serialize (files and HTTP
        /// <summary>
        /// Each serializer below produces compact JSON and turns a failure into a logged error with
        /// an empty string, so callers must treat "" as failure.
        /// </summary>
        public string TaskToJson(Task TaskItem)
        {
            try
            {
                return Newtonsoft.Json.JsonConvert.SerializeObject(TaskItem, Formatting.None);
            }
            catch (Exception ex)
            {
                Log.AddError(ex);
                return "";
            }
        }
        public string TrackerDataItemToJson(TrackerItem TrackerDataItem)
        {
            try
            {
                return Newtonsoft.Json.JsonConvert.SerializeObject(TrackerDataItem, Formatting.None);
            }
            catch (Exception ex)
            {
                Log.AddError(ex);
                return "";
            }
        }

        public string TrackerTaskItemToJson(TrackerTaskItem ControlItem)
        {
            try
            {
                return Newtonsoft.Json.JsonConvert.SerializeObject(ControlItem, Formatting.None);
            }
            catch (Exception ex)
            {
                Log.AddError(ex);
                return "";
            }
        }

        /// <summary>
        /// Returns a fresh TrackerTaskItem instead of throwing when the JSON is malformed, so
        /// callers only ever see empty fields.
        /// </summary>
        public TrackerTaskItem JsonToTaskItem(string data)
        {
            try
            {
                return Newtonsoft.Json.JsonConvert.DeserializeObject<TrackerTaskItem>(data);
            }
            catch (Exception ex)
            {
                Log.AddError(ex);
                return new TrackerTaskItem();
            }
        }
        public string TrackerDataToJson(TrackerItems TrackerData)
        {
            try
            {
                return Newtonsoft.Json.JsonConvert.SerializeObject(TrackerData, Formatting.None);
            }
            catch (Exception ex)
            {
                Log.AddError(ex);
                return "";
            }
        }

        /// <summary>
        /// Blank input, or any payload that contains HttpFalse anywhere rather than only as the
        /// whole reply, yields an empty TrackerItems. Parse errors are logged and give the same
        /// empty result.
        /// </summary>
        public TrackerItems JsonToTrackerData(string data)
        {
            if ((String.IsNullOrWhiteSpace(data)) || data.Contains(HttpFalse))
            {
                return new TrackerItems();
            }
            try
            {
                return Newtonsoft.Json.JsonConvert.DeserializeObject<TrackerItems>(data);
            }
            catch (Exception ex)
            {
                Log.AddError(ex);
                return new TrackerItems();
            }
        }
        #endregion

        #region Units

        /// <summary>
        /// Rounds to whole feet or meters. Math.Round uses round-half-to-even, so 12.5 becomes 12.
        /// </summary>
        public double AltitudeValue(double valueM)
        {
            if (IsAltitudeImperial)
                return Math.Round(Nav.MToft(valueM), 0);
            else
                return Math.Round(valueM, 0);
        }

        /// <summary>
        /// Unlike AltitudeValue, the number is not rounded first; the N0 format rounds it for
        /// display and adds culture-specific group separators.
        /// </summary>
        public string AltitudeValueText(double valueM)
        {
            if (IsAltitudeImperial)
                return Nav.MToft(valueM).ToString("N0") + " ft";
            else
                return valueM.ToString("N0") + " m";
        }

        /// <summary>
        /// Rounds to one decimal. In imperial mode the m/s input is converted with Nav.MsToKn
        /// first.
        /// </summary>
        public double ClimbValue(double valueMS)
        {
            if (IsClimbImperial)
                return Math.Round(Nav.MsToKn(valueMS), 1);
            else
                return Math.Round(valueMS, 1);
        }

        public string ClimbValueText(double valueMS)
        {
            if (IsClimbImperial)
                return Nav.MsToKn(valueMS).ToString("N1") + " kts";
            else
                return valueMS.ToString("N1") + " m/s";
        }

        /// <summary>
        /// Input is meters and metric output is kilometers, so 12,345 m gives 12.3.
        /// </summary>
        public double DistanceValue(double valueM)
        {
            if (IsDistanceImperial)
                return Math.Round(Nav.MToNm(valueM), 1);
            else
                return Math.Round(valueM / 1000, 1);
        }

        /// <summary>
        /// Rounds before formatting, so the text matches DistanceValue.
        /// </summary>
        public string DistanceValueText(double valueM)
        {
            if (IsDistanceImperial)
                return Math.Round(Nav.MToNm(valueM), 1).ToString("N1") + " nm";
            else
                return Math.Round(valueM / 1000, 1).ToString("N1") + " km";
        }

        /// <summary>
        /// Math.Round without a digit count in the imperial branch rounds to whole knots, just as
        /// the metric branch rounds to whole kph.
        /// </summary>
        public double SpeedValue(double valueKph)
        {
            if (IsSpeedImperial)
                return Math.Round(Nav.KphToKn(valueKph));
            else
                return Math.Round(valueKph, 0);
        }

        public string SpeedValueText(double valueKph)
        {
            if (IsSpeedImperial)
                return Nav.KphToKn(valueKph).ToString("N0") + " kts";
            else
                return valueKph.ToString("N0") + " kph";
        }

        /// <summary>
        /// Imperial output carries a lbs suffix, while metric output is the bare number with no
        /// unit.
        /// </summary>
        public string WeightValueText(double valueKG)
        {
            if (IsClimbImperial)
                return Math.Round(Nav.KgToLbs(valueKG), 1).ToString("N1")+ " lbs";
            else
                return Math.Round(valueKG, 1).ToString("N1") ?? "";
        }

        #endregion

        #region flaps position

        /// <summary>
        /// Turns the simulator's flap index into a label for certain aircraft, chosen by a
        /// case-sensitive substring match on ActiveFlight.AC. Example: a title containing the first
        /// substring with index "4" gives "N". An index outside a table falls through to the later
        /// checks and finally returns the input unchanged and untrimmed.
        /// </summary>
        public string FlapsValue(string flapsPos)
        {
            if (ActiveFlight.AC.Contains("AS-33"))
            {
                switch (flapsPos.Trim())
                {
                    case "0": return "1";
                    case "1": return "2";
                    case "2": return "3";
                    case "3": return "4";
                    case "4": return "N";
                    case "5": return "5";
                    case "6": return "6";
                    case "7": return "L";
                }
            }
            if (ActiveFlight.AC.Contains("DG808"))
            {
                switch (flapsPos.Trim())
                {
                    case "0": return "-3";
                    case "1": return "-2";
                    case "2": return "-1";
                    case "3": return "0";
                    case "4": return "T1";
                    case "5": return "T2";
                    case "6": return "L";
                }
            }
            if (ActiveFlight.AC.Contains("JS3-"))
            {
                switch (flapsPos.Trim())
                {
                    case "0": return "1";
                    case "1": return "2";
                    case "2": return "3";
                    case "3": return "4";
                    case "4": return "5";
                    case "5": return "L";
                    case "6": return "L";
                }
            }
            return flapsPos;
        }

        /// <summary>
        /// True when the aircraft title contains any of the three listed substrings; the match is
        /// case-sensitive.
        /// </summary>
        public bool IsLxnGLider()
        {
            if (ActiveFlight.AC.Contains("AS-33") || ActiveFlight.AC.Contains("JS3-") || ActiveFlight.AC.Contains("LS4"))
                return true;
            return false;
        }
        #endregion

        /// <summary>
        /// Writes nothing until a pilot ID or name is set. Booleans are stored as 1/0 DWORDs and
        /// numbers as DWORDs, matching the casts LoadConfig uses to read them back.
        /// </summary>
        public void SaveConfig()
        {
            if (string.IsNullOrWhiteSpace(PilotID) && string.IsNullOrWhiteSpace(PilotName))
            {
                return;
            }
            if (string.IsNullOrEmpty(GroupName)) GroupName = DefaultGroup;
            try
            {
                // The application subkey is created if absent, that handle is released, and the
                // subkey is reopened writable for the values.
                using (RegistryKey CU = Registry.CurrentUser.OpenSubKey("Software", true))
                {
                    CU.CreateSubKey("TALTANOR").Dispose();
                    using (RegistryKey key = CU.OpenSubKey("TALTANOR", true))
                    {
                        key.SetValue("PilotName", PilotName);
                        key.SetValue("PilotID", PilotID);
                        key.SetValue("httpURL", httpURL);
                        key.SetValue("SimbriefURL", Simbrief.BaseURL);
                        key.SetValue("WSGURL", WSG.wsgServer);
                        key.SetValue("httpPollPort", httpPort.ToString(), RegistryValueKind.DWord);
                        key.SetValue("GroupName", GroupName);
                        key.SetValue("ServerName", ServerName);
                        key.SetValue("httpSend", httpSend);
                        key.SetValue("IntervalMinSeconds", IntervalMinSeconds.ToString(), RegistryValueKind.DWord);
                        key.SetValue("AltitudeImperial", IsAltitudeImperial ? 1 : 0, RegistryValueKind.DWord);
                        key.SetValue("DistanceImperial", IsDistanceImperial ? 1 : 0, RegistryValueKind.DWord);
                        key.SetValue("ClimbImperial", IsClimbImperial ? 1 : 0, RegistryValueKind.DWord);
                        key.SetValue("SpeedImperial", IsSpeedImperial ? 1 : 0, RegistryValueKind.DWord);
                        key.SetValue("SendNoTacticalData", IsSendNoTacticalData ? 1 : 0, RegistryValueKind.DWord);
                        key.SetValue("CopyTaskFilesToSim", IsCopyTaskFilesToSimFolder ? 1 : 0, RegistryValueKind.DWord);
                        key.SetValue("TaskFolder", TaskFolder);
                        key.SetValue("SimbriefId", SimbriefId);
                        key.SetValue("FlightRecorder", IsFlightRecorder?1:0,RegistryValueKind.DWord);
                        key.SetValue("MainFormX", MainFormX, RegistryValueKind.DWord);
                        key.SetValue("MainFormY", MainFormY, RegistryValueKind.DWord);
                        key.SetValue("MainFormWidth", MainFormWidth, RegistryValueKind.DWord);
                        key.SetValue("MainFormHeight", MainFormHeight, RegistryValueKind.DWord);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.AddError(ex);
            }
        }
        /// <summary>
        /// Reads each value with the current field value or a fixed default as fallback, then
        /// resolves the task folder and derived paths. Registry errors are logged, and fields keep
        /// what was read so far; the folder step runs regardless.
        /// </summary>
        public void LoadConfig() 
        {
            try
            {
                using (RegistryKey CU = Registry.CurrentUser.OpenSubKey("Software", true))
                {
                    using (RegistryKey key = CU.OpenSubKey("TALTANOR", false))
                    {
                        PilotName = key.GetValue("PilotName", PilotName).ToString();
                        PilotID = key.GetValue("PilotID", PilotID).ToString();
                        httpURL = key.GetValue("httpURL", httpURL).ToString();
                        Simbrief.BaseURL = key.GetValue("SimbriefURL", Simbrief.BaseURL).ToString();
                        WSG.wsgServer = key.GetValue("WSGURL", WSG.wsgServer).ToString();
                        GroupName = key.GetValue("GroupName", GroupName).ToString();
                        ServerName = key.GetValue("ServerName", ServerName).ToString();
                        httpSend = key.GetValue("httpSend", httpSend).ToString();
                        // Flags were stored as 1/0, so any other stored number reads as false.
                        IsAltitudeImperial = (int)key.GetValue("AltitudeImperial", 1) == 1;
                        IsDistanceImperial = (int)key.GetValue("DistanceImperial", 1) == 1;
                        IsClimbImperial = (int)key.GetValue("ClimbImperial", 1) == 1;
                        IsSpeedImperial = (int)key.GetValue("SpeedImperial", 1) == 1;
                        IsSendNoTacticalData = (int)key.GetValue("SendNoTacticalData", 0) == 1;
                        IsCopyTaskFilesToSimFolder = (int)key.GetValue("CopyTaskFilesToSim", 1) == 1;
                        // TaskFolder and SimbriefId fall back to empty rather than to their
                        // current values. An empty TaskFolder is then replaced by the AppData
                        // folder below.
                        TaskFolder = key.GetValue("TaskFolder", "").ToString();
                        SimbriefId = key.GetValue("SimbriefId", "").ToString();
                        IsFlightRecorder = (int)key.GetValue("FlightRecorder", 0) == 1;
                        
                        // Read as text and then converted, so the value is accepted whether it was
                        // stored as a DWORD or as a string.
                        string strPort = key.GetValue("httpPollPort", httpPort.ToString()).ToString();
                        httpPort = Convert.ToInt32(strPort);
                        if (!(httpPort > 0)) httpPort = 55055;

                        string strInterval = key.GetValue("IntervalMinSeconds", IntervalMinSeconds.ToString()).ToString();
                        IntervalMinSeconds = Convert.ToInt32(strInterval);
                        if (!(IntervalMinSeconds > 0)) IntervalMinSeconds = 1;
                        // The adaptive send interval restarts from the configured minimum.
                        currentIntervalSeconds = IntervalMinSeconds;

                        // Window geometry falls back to these defaults when the values are
                        // missing.
                        MainFormX = (int)key.GetValue("MainFormX", 100);
                        MainFormY = (int)key.GetValue("MainFormY", 100);
                        MainFormWidth = (int)key.GetValue("MainFormWidth", 700);
                        MainFormHeight = (int)key.GetValue("MainFormHeight", 494);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.AddError(ex);
            }


            try
            {
                // An empty or missing configured folder falls back to the TALTANOR-Tracker folder
                // under AppData, which is then created.
                if (!System.IO.Directory.Exists(TaskFolder))
                {
                    TaskFolder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), appdataFolder);
                }
                // All three paths depend on the final TaskFolder, so they are derived only after
                // the fallback has been applied.
                WhazzupFile = System.IO.Path.Combine(TaskFolder, "Whazzup-ivao.txt");
                JsonFile = System.IO.Path.Combine(TaskFolder, "TALTANOR-Tracker.json");
                Recorder.PathFlights = System.IO.Path.Combine(TaskFolder, "Flights");

                if (!System.IO.Directory.Exists(TaskFolder)) System.IO.Directory.CreateDirectory(TaskFolder);
            }
            catch (Exception ex)
            {
                Log.AddError(ex);
            }
        }


        #region HTTP Send data

        /// <summary>
        /// Builds a separate payload from item, converting metric values to feet, nautical miles
        /// and knots and weight to pounds; the item passed in is not modified. Returns the server
        /// reply body, or an empty string on failure or while another send is running.
        /// </summary>
        public string SendDataToServerJson(TrackerItem item)
        {
            if (isRequestRunning) return "";

            var data = new TrackerItem();
            data.AC = item.AC;
            data.MODEL = item.MODEL;
            data.AGL = Math.Round(Nav.MToft(item.AGL));
            data.CMD = item.CMD;
            data.DIS = Math.Round(Nav.MToNm(item.DIS), 1);
            // With IsSendNoTacticalData, the flaps label becomes "-" and MacCready, weight, task
            // average speed and total task distance are sent as zero.
            if (IsSendNoTacticalData) data.FLAPS = "-"; else data.FLAPS = FlapsValue(item.FLAPS);
            data.GN = item.GN;
            data.GS = Math.Round(Nav.KphToKn(item.GS), 1);
            data.IAS = Math.Round(Nav.KphToKn(item.IAS), 1);
            data.ID = item.ID;
            data.LAT = item.LAT;
            data.LON = item.LON;
            data.LV = Math.Round(Nav.MsToKn(item.LV), 1);
            if (IsSendNoTacticalData) data.MC = 0; else data.MC = Math.Round(Nav.MsToKn(item.MC), 1);
            data.MSL = Math.Round(Nav.MToft(item.MSL));
            data.NAME = item.NAME;
            data.SECRET = item.SECRET;
            data.TAS = Math.Round(Nav.KphToKn(item.TAS), 1);
            // Heading, vertical speed and wind direction are only rounded; they are sent in the
            // units the simulator supplied.
            data.TH = Math.Round(item.TH);
            if (IsSendNoTacticalData) data.TW = 0; else data.TW = Math.Round(Nav.KgToLbs(item.TW), 1);
            data.VS = Math.Round(item.VS, 1);
            data.VER = item.VER;
            data.ONLINE = item.ONLINE;
            data.WD = Math.Round(item.WD);
            data.WV = Math.Round(Nav.KphToKn(item.WV), 1);
            // Task fields are filled only when a task is loaded; otherwise they keep the defaults
            // of a new TrackerItem. The engine, ground and slew flags come from ActiveTask's
            // sticky flags, not from item.
            if (IsTaskLoaded)
            {
                if (IsSendNoTacticalData) data.TSK_AVG = 0; else data.TSK_AVG = Math.Round(Nav.KphToKn(item.TSK_AVG), 1);
                data.TSK_DIS = Math.Round(Nav.MToNm(item.TSK_DIS), 1);
                data.TSK_DIS_WP = Math.Round(Nav.MToNm(item.TSK_DIS_WP), 1);
                data.TSK_ENG = ActiveTask.IsEngine ? 1 : 0;
                data.TSK_NEXT = item.TSK_NEXT;
                data.TSK_ONGROUND = ActiveTask.IsOnGround ? 1 : 0;
                data.TSK_SLEWT = ActiveTask.IsSlewt ? 1 : 0;
                data.TSK_TIME = Math.Round(item.TSK_TIME);
                data.TSK_AVG_PATH = Math.Round(Nav.KphToKn(item.TSK_AVG_PATH), 1);
                data.TSK_DIS_PATH = Math.Round(Nav.MToNm(item.TSK_DIS_PATH), 1);
                if (IsSendNoTacticalData) data.TSK_DIS_ALL = 0; else data.TSK_DIS_ALL = Math.Round(Nav.MToNm(item.TSK_DIS_ALL), 1);
            }
            // Timing covers serialization, request and response, and it stops in the finally block
            // even on failure. A timed-out request therefore counts as about requestTimeout of
            // latency and pushes the interval up.
            Stopwatch stopwatch = Stopwatch.StartNew();
            string ret = "";
            isRequestRunning = true;
            try
            {
                var json = TrackerDataItemToJson(data);

                var httpWebRequest = System.Net.WebRequest.Create(httpURL + "/" + httpSendJson);
                httpWebRequest.Method = "POST";
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Timeout = requestTimeout;

                // The body is written and the stream closed before GetResponse sends the request
                // and waits for the reply.
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(json);
                }

                using (var httpResponse = httpWebRequest.GetResponse())
                using (var stream = httpResponse.GetResponseStream())
                using (var reader = new StreamReader(stream))
                {
                    ret = reader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                // Failures are logged only at debug level, and the method returns an empty string.
                Log.AddDebug("Error send http data " + ex.Message);
            }
            finally
            {
                stopwatch.Stop();
                currentLatency = stopwatch.Elapsed;
                isRequestRunning = false;
            }
            // Runs after the busy flag is cleared, for every send that got this far, successful or
            // not.
            checkLatency();
            return ret;
        }

        /// <summary>
        /// Adjusts the send interval by at most one second per ten sends, using only the latest
        /// latency, and keeps it within the min/max bounds. Example: at an interval of 1 s, a tenth
        /// send taking 1200 ms is above 950, so the interval becomes 2 s. At 900 ms nothing
        /// changes, and at 700 ms with an interval of 2 it drops back to 1.
        /// </summary>
        private void checkLatency()
        {
            latencyTick++;
            if (latencyTick < 10) return;
            latencyTick = 0;

            if ((CurrentLatency > thresholdMax) && (currentIntervalSeconds < IntervalMaxSeconds))
            {
                currentIntervalSeconds++;
            }

            if ((CurrentLatency < thresholdMin) && (currentIntervalSeconds > IntervalMinSeconds))
            {
                currentIntervalSeconds--;
            }
        }

        #endregion

        /// <summary>
        /// Handles one simulator sample in this order: copy it into ActiveFlight, advance the
        /// loaded task, pick a single flight event for the recorder, keep the sample for the next
        /// comparison, then rebuild the group view.
        /// </summary>
        public void UpdateActiveFlight(AircraftDataStruct simData)
        {
            Task prevTask = null;

            // Identity, group and version come from the settings on every sample, not from the
            // simulator.
            ActiveFlight.AC = simData.AircraftTitle;
            ActiveFlight.MODEL = simData.AircraftModel;
            ActiveFlight.LON = simData.longitude;
            ActiveFlight.LAT = simData.latitude;
            // Simulator speeds arrive in m/s and are kept in kph here; SendDataToServerJson later
            // converts them to knots.
            ActiveFlight.IAS = Nav.MsToKph(simData.AirspeedIndicated);
            ActiveFlight.GS = Nav.MsToKph(simData.Groundspeed);
            ActiveFlight.VS = simData.VerticalSpeed;
            ActiveFlight.WD = simData.WindDirection;
            ActiveFlight.NAME = PilotName;
            ActiveFlight.ID = PilotID;
            ActiveFlight.AGL = simData.AltitudeGround;
            ActiveFlight.DIS = 0; // set default, will be calculated
            ActiveFlight.GN = GroupName;
            ActiveFlight.MSL = simData.Altitude;
            ActiveFlight.WV = Nav.MsToKph(simData.WindVelocity);
            ActiveFlight.TAS = Nav.MsToKph(simData.AirspeedTrue);
            ActiveFlight.TH = simData.Heading;
            ActiveFlight.FLAPS = simData.FlapsPos.ToString();
            ActiveFlight.TW = simData.TotalWeight;
            ActiveFlight.TSK_ONGROUND = (int)simData.SimOnGround;
            ActiveFlight.TSK_ENG = (int)simData.Engine;
            ActiveFlight.TSK_SLEWT = (int)simData.Slew;
            ActiveFlight.MC = simData.B21MacCready;
            ActiveFlight.VER = Version;
            // The version string gains one suffix for each detected simulator, and is copied into
            // the task.
            ActiveFlight.VER += Sim.IsMSFS2020 ? "|MSFS2020" : "";
            ActiveFlight.VER += Sim.IsMSFS2024 ? "|MSFS2024" : "";
            ActiveTask.Version = ActiveFlight.VER;

            // Task update?
            if (IsTaskLoaded)
            {
                // The task's ground, engine and slew flags are sticky. They are set only between
                // task start and finish and never cleared here, so a single such sample marks the
                // whole task.
                if ((ActiveFlight.TSK_ONGROUND == 1) && (ActiveTask.IsStarted) && (!ActiveTask.IsFinished))
                {
                    ActiveTask.IsOnGround = true;
                }
                if ((ActiveFlight.TSK_ENG == 1) && ActiveTask.IsStarted && (!ActiveTask.IsFinished))
                {
                    ActiveTask.IsEngine = true;
                }
                if ((ActiveFlight.TSK_SLEWT == 1) && ActiveTask.IsStarted && (!ActiveTask.IsFinished))
                {
                    ActiveTask.IsSlewt = true;
                }

                // The clone taken before Update lets the event code compare task state before and
                // after this sample.
                prevTask = (Task)ActiveTask.Clone();
                ActiveTask.Update(simData.latitude, simData.longitude, simData.Altitude);

                // Task distances stay in meters and task speeds are converted to kph, matching the
                // other internal fields.
                ActiveFlight.TSK_DIS = ActiveTask.DistanceAircraftToFinish();
                ActiveFlight.TSK_DIS_WP = ActiveTask.DistanceAircraftToNextWP();
                ActiveFlight.TSK_NEXT = ActiveTask.NextWP().Name;
                ActiveFlight.TSK_TIME = ActiveTask.Time();
                ActiveFlight.TSK_AVG = Nav.MsToKph(ActiveTask.AverageSpeed());
                ActiveFlight.TSK_AVG_PATH = Nav.MsToKph(ActiveTask.AverageSpeedReal());
                ActiveFlight.TSK_DIS_PATH = ActiveTask.DistanceReal;
                ActiveFlight.TSK_DIS_ALL = ActiveTask.DistanceAll;
                // need copy because will be overwirtten after aicraft send update (overwrite form server group status)
                if (ActiveTask.IsOnGround)
                {
                    // Once a sticky task flag is set, the reported flag stays 1 even when the
                    // current sample says otherwise.
                    ActiveFlight.TSK_ONGROUND = 1;
                }
                if (ActiveTask.IsSlewt)
                {
                    ActiveFlight.TSK_SLEWT = 1;
                }
                if (ActiveTask.IsEngine)
                {
                    ActiveFlight.TSK_ENG = 1;
                }
            }


            /* RECORDER EVENTS
                ENGINE On/Off
                TASK Start/Stop
                FINISH
                ARRIVAL
                DEPARTURE
                SLEW
                Refuel
            */
            TrackEvent evt = TrackEvent.None;

            // Only one event is kept per sample, because later assignments overwrite earlier ones.
            // Take-off starts recording only when the recorder option is on, recording has not
            // started and the aircraft is moving. The recorder is initialized with the current
            // task and identity before it starts.
            if ((PrevSimData.SimOnGround == 1) && (simData.SimOnGround == 0))
            {
                // departure
                if (!Recorder.IsRecording && (simData.Groundspeed > 0) && (IsFlightRecorder))
                {
                    Recorder.Initialize(ActiveTask,ActiveFlight.AC,ActiveFlight.MODEL,ActiveFlight.ID,ActiveFlight.NAME,ActiveFlight.GN);
                    evt = TrackEvent.Departure;
                    Recorder.Start();
                }
            }
            // Touchdown gives Ground. If the aircraft is on the ground, recording is running and
            // groundspeed falls from at least 1 to below 1, Arrival replaces it. Groundspeed here
            // is the raw simulator value, before kph conversion.
            if ((PrevSimData.SimOnGround == 0) && (simData.SimOnGround == 1)) evt = TrackEvent.Ground;
            if ((simData.SimOnGround == 1) && (PrevSimData.Groundspeed >= 1) && (simData.Groundspeed < 1) && (Recorder.IsRecording))
            {
                evt = TrackEvent.Arrival;
            }

            // Secondary events are checked only when no ground event was found, in rising
            // priority: slew, engine on, engine off, any rise in total weight as refuel, then task
            // start, finish, too high and too low. Example: if the engine stops on the same sample
            // that the task starts, TaskStart wins.
            if (evt == TrackEvent.None)
            {
                if ((PrevSimData.Slew == 0) && (simData.Slew == 1)) evt = TrackEvent.Slewt;
                if ((PrevSimData.Engine == 0) && (simData.Engine == 1)) evt = TrackEvent.EngineOn;
                if ((PrevSimData.Engine == 1) && (simData.Engine == 0)) evt = TrackEvent.EngineOff;
                if (PrevSimData.TotalWeight < simData.TotalWeight) evt = TrackEvent.Refuel;

                // task events
                if (prevTask != null && ActiveTask != null && !ActiveTask.IsEmpty)
                {
                    // prevTask is set only when a task was loaded for this sample, so task events
                    // need IsTaskLoaded. Too high and too low are detected from that text newly
                    // appearing in the task name.
                    if (!prevTask.IsStarted && ActiveTask.IsStarted) evt = TrackEvent.TaskStart;
                    if (!prevTask.IsFinished && ActiveTask.IsFinished) evt = TrackEvent.TaskFinish;
                    if (!prevTask.Name.Contains("too high") && ActiveTask.Name.Contains("too high")) evt = TrackEvent.TaskTooHigh;
                    if (!prevTask.Name.Contains("too low") && ActiveTask.Name.Contains("too low")) evt = TrackEvent.TaskTooLow;
                }
            }

            // Recorder.Add is called for every sample while the option is on, including samples
            // with no event.
            if (IsFlightRecorder)
            {
                Recorder.Add(ActiveFlight, evt);
            }
            // The sample is stored only after event detection, so the next call compares against
            // this one.
            PrevSimData = simData;

            insertActiveFlight();

        }

        /// <summary>
        /// Recomputes each group member's distance from the local aircraft in nautical miles. The
        /// local pilot's own entry is overwritten with the freshest local values in knots, feet and
        /// nautical miles, so the local view does not lag behind the server. Both response strings
        /// are then re-rendered from ActiveGroup.
        /// </summary>
        private void insertActiveFlight()
        {
            // update distances
            foreach (TrackerItem item in ActiveGroup.ITEMS)
            {
                item.DIS = Math.Round(Nav.MToNm(Nav.GetDistanceM(ActiveFlight.LAT, ActiveFlight.LON, item.LAT, item.LON)), 1);
                // Matching is by pilot ID; with an empty PilotID, any entry with an empty ID is
                // overwritten.
                if (item.ID == PilotID)
                {
                    item.FLAPS = FlapsValue(ActiveFlight.FLAPS);
                    item.LON = ActiveFlight.LON;
                    item.LAT = ActiveFlight.LAT;
                    item.IAS = Math.Round(Nav.KphToKn(ActiveFlight.IAS), 1);
                    item.TAS = Math.Round(Nav.KphToKn(ActiveFlight.TAS), 1);
                    item.GS = Math.Round(Nav.KphToKn(ActiveFlight.GS), 1);
                    item.TH = Math.Round(ActiveFlight.TH, 1);
                    item.AGL = Math.Round(Nav.MToft(ActiveFlight.AGL));
                    item.MSL = Math.Round(Nav.MToft(ActiveFlight.MSL));
                    item.TSK_AVG = Math.Round(Nav.KphToKn(ActiveFlight.TSK_AVG), 1);
                    item.TSK_AVG_PATH = Math.Round(Nav.KphToKn(ActiveFlight.TSK_AVG_PATH), 1);
                    item.TSK_DIS_WP = Math.Round(Nav.MToNm(ActiveFlight.TSK_DIS_WP), 1);
                    item.TSK_NEXT = ActiveFlight.TSK_NEXT;
                    item.TSK_DIS = Math.Round(Nav.MToNm(ActiveFlight.TSK_DIS), 1);
                    item.TSK_DIS_ALL = Math.Round(Nav.MToNm(ActiveFlight.TSK_DIS_ALL), 1);
                    item.TSK_DIS_PATH = Math.Round(Nav.MToNm(ActiveFlight.TSK_DIS_PATH), 1);
                }
            }

            ResponseJson = TrackerDataToJson(ActiveGroup);
            ResponseWhazzup = Whazzup.ToString(ActiveGroup);
        }

        /// <summary>
        /// Replaces ActiveGroup with the server reply, stamps it with the local identity, merges in
        /// the local aircraft and writes both renderings to disk. insertActiveFlight must run
        /// before the writes, or the files would hold the previous strings. An empty or FALSE reply
        /// produces an empty group.
        /// </summary>
        public void UpdateActiveFlights(string json)
        {
            try
            {
                ActiveGroup = JsonToTrackerData(json);
                ActiveGroup.ID = PilotID;
                ActiveGroup.GN = GroupName;

                insertActiveFlight();

                Whazzup.ToFile(ResponseWhazzup,WhazzupFile);
                Whazzup.ToFile(ResponseJson, JsonFile);
            }
            catch (Exception ex)
            {
                Log.AddError(ex);
            }
        }


        /// <summary>
        /// Registers a secret for the current group. The secret is hashed with
        /// Encryption.CreateMD5Hash before sending, and the server's reply body is returned; any
        /// failure is logged and HttpFalse is returned.
        /// </summary>
        public string SetGroupToServer(string Secret)        
        {
            string ret = HttpFalse;
            try
            {
                TrackerTaskItem item = new TrackerTaskItem();
                item.CMD = "SETSECRET";
                item.GN = GroupName;
                item.SECRET = Encryption.CreateMD5Hash(Secret);
                item.ID = PilotID;
                var json = TrackerTaskItemToJson(item);

                var httpWebRequest = System.Net.WebRequest.Create(httpURL + "/" + httpSendSetGroup);
                httpWebRequest.Method = "POST";
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Timeout = requestTimeout;

                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(json);
                }

                using (var httpResponse = httpWebRequest.GetResponse())
                using (var stream = httpResponse.GetResponseStream())
                using (var reader = new StreamReader(stream))
                {
                    ret = reader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                Log.AddError(ex, "SendSecretToServer");
            }
            finally
            {
            }

            return ret;
        }

        /// <summary>
        /// Getting a Group from the Server 
        /// </summary>
        public TrackerTaskItem GetGroupFromServer()
        {
            // Unlike the other requests, this one rethrows errors, and CheckServerStatus relies on
            // that to mark the server offline. A FALSE or blank reply gives a new empty item
            // rather than an exception.
            string ret = HttpFalse;
            try
            {
                TrackerTaskItem item = new TrackerTaskItem();
                // Normalizes an empty GroupName on the instance itself, not just in the request.
                if (String.IsNullOrEmpty(GroupName)) GroupName = DefaultGroup;
                item.GN = GroupName;
                item.ID = PilotID;
                var json = TrackerTaskItemToJson(item);

                var httpWebRequest = System.Net.WebRequest.Create(httpURL + "/" + httpSendGetGroup);
                httpWebRequest.Method = "POST";
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Timeout = requestTimeout;

                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(json);
                }

                using (var httpResponse = httpWebRequest.GetResponse())
                using (var stream = httpResponse.GetResponseStream())
                using (var reader = new StreamReader(stream))
                {
                    ret = reader.ReadToEnd();
                }
                if ((ret == HttpFalse) || (String.IsNullOrWhiteSpace(ret)))
                {
                    return new TrackerTaskItem();
                }
                return JsonToTaskItem(ret);
            }
            catch (Exception ex)
            {
                Log.AddError(ex, "GetGroupFromServer");
                throw;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Downloads a Task .pln (and others) from the server to local 
        /// </summary>
        /// <returns>true on success</returns>
        public bool GetTaskFromServer(bool forceDownload)
        {
            // Requests the group's task, saves its files under TaskFolder in a folder named after
            // the task, and makes it the active task. Returns false, after logging, for a FALSE,
            // blank or empty reply, for a task lacking either its name or its data, and for any
            // exception.
            string ret = HttpFalse;
            try
            {
                TrackerTaskItem item = new TrackerTaskItem();
                item.GN = GroupName;
                item.ID = PilotID;
                var json = TrackerTaskItemToJson(item);
                var httpWebRequest = System.Net.WebRequest.Create(httpURL + "/" + httpSendGetTask);
                httpWebRequest.Method = "POST";
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Timeout = requestTimeout;
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(json);
                }
                using (var httpResponse = httpWebRequest.GetResponse())
                using (var stream = httpResponse.GetResponseStream())
                using (var reader = new StreamReader(stream))
                {
                    ret = reader.ReadToEnd();
                }
                if((ret == HttpFalse) || (String.IsNullOrWhiteSpace(ret)))
                {
                    Log.AddDebug("Error, download Task, false request! ");
                    return false;
                }

                TrackerTaskItem result = JsonToTaskItem(ret);

                // Fails here only when both name and data are empty. An item with just one of them
                // still has its files written below and is rejected afterwards.
                if ((String.IsNullOrWhiteSpace(result.TASK)) && (String.IsNullOrWhiteSpace(result.TASKDATA)))
                {
                    Log.AddDebug("Error, download Task, empty result! ");
                    return false;
                }

                // pathInFolder throws if the task name would resolve outside TaskFolder; the
                // exception is caught below and the method returns false.
                string dirName = pathInFolder(TaskFolder, result.TASK);
                // do not download/overwrite existing files
                if (!System.IO.File.Exists(System.IO.Path.Combine(dirName, result.TASK + ".pln")))
                {
                    if (!System.IO.Directory.Exists(dirName))
                    {
                        System.IO.Directory.CreateDirectory(dirName);
                    }

                    saveTask(result, dirName);
                }
                else
                {
                    // With forceDownload, an existing task is rewritten; files already in the
                    // simulator folders are still left alone by saveTask.
                    if (forceDownload)
                    {
                        saveTask(result, dirName);
                    }
                }

                if ((String.IsNullOrWhiteSpace(result.TASK)) || (String.IsNullOrWhiteSpace(result.TASKDATA))) 
                {
                    Log.AddError("Task exists online, but failed to load.");
                    return false;
                }

                // A new Task instance replaces the old one, so the waypoint handlers are attached
                // to this instance.
                ActiveTask = new Task(result.TASKDATA, GroupName,Version);
                ActiveTask.WaypointMissed += ActiveTask_WaypointMissed;
                ActiveTask.WaypointSuccess += ActiveTask_WaypointSuccess;
                ActiveTaskItem = result;
                IsTaskLoaded = true;
                IsTaskLocal = false;
                return true;
            }
            catch (Exception ex)
            {
                Log.AddError(ex, "GetTaskFromServer");
            }
            finally
            {
            }
            return false;
        }

        /// <summary>
        /// Loads a .pln from disk. State is cleared first, so any failure leaves no task loaded.
        /// The file name fills TASK only until the parsed task's own name replaces it.
        /// </summary>
        public bool GetTaskFromLocal(string filename)
        {

            try
            {
                ActiveTaskItem.Clear();
                ActiveTask.Clear();
                IsTaskLoaded = false;
                ActiveTaskItem.TASK = System.IO.Path.GetFileNameWithoutExtension(filename);
                if (String.IsNullOrEmpty(GroupName)) GroupName = DefaultGroup;
                ActiveTaskItem.GN = GroupName;
                ActiveTaskItem.ID = PilotID;
                using (StreamReader reader = new StreamReader(filename))
                {
                    ActiveTaskItem.TASKDATA = reader.ReadToEnd();
                }
                ActiveTask = new Task(ActiveTaskItem.TASKDATA, GroupName, Version);
                // The parsed task is kept as JSON alongside the raw file text.
                ActiveTaskItem.TASKDATAJSON = TaskToJson(ActiveTask);
                ActiveTaskItem.TASK = ActiveTask.Name;
                if ((String.IsNullOrWhiteSpace(ActiveTaskItem.TASK)) && (String.IsNullOrWhiteSpace(ActiveTaskItem.TASKDATA)))
                {
                    Log.AddDebug("Error, load Task, empty result! ");
                    return false;
                }

                ActiveTask.WaypointMissed += ActiveTask_WaypointMissed;
                ActiveTask.WaypointSuccess += ActiveTask_WaypointSuccess;
                IsTaskLoaded = true;
                IsTaskLocal = true;
                return true;
            }
            catch (Exception ex)
            {
                Log.AddError(ex, "GetTaskFromLocal");
            }
            finally
            {
            }
            return false;
        }

        /// <summary>
        /// Follows the same flow as GetTaskFromLocal, with the flight plan fetched through
        /// Simbrief.GetFlightplan. An empty plan returns false before anything is cleared, so the
        /// current task survives. The result is marked local.
        /// </summary>
        public bool GetTaskFromSimbrief(string Id)
        {

            try
            {
                string flightplan = Simbrief.GetFlightplan(Id);
                if(String.IsNullOrEmpty(flightplan))
                {
                    return false;
                }
                ActiveTaskItem.Clear();
                ActiveTask.Clear();
                IsTaskLoaded = false;
                ActiveTaskItem.GN = GroupName;
                ActiveTaskItem.ID = PilotID;
                ActiveTaskItem.TASKDATA = flightplan;
                ActiveTask = new Task(ActiveTaskItem.TASKDATA, GroupName, Version);
                ActiveTaskItem.TASKDATAJSON = TaskToJson(ActiveTask);
                ActiveTaskItem.TASK = ActiveTask.Name;
                if ((String.IsNullOrWhiteSpace(ActiveTaskItem.TASK)) && (String.IsNullOrWhiteSpace(ActiveTaskItem.TASKDATA)))
                {
                    Log.AddDebug("Error, load Task, empty result! ");
                    return false;
                }

                ActiveTask.WaypointMissed += ActiveTask_WaypointMissed;
                ActiveTask.WaypointSuccess += ActiveTask_WaypointSuccess;
                IsTaskLoaded = true;
                IsTaskLocal = true;
                return true;
            }
            catch (Exception ex)
            {
                Log.AddError(ex, "GetTaskFromSimbrief");
            }
            finally
            {
            }
            return false;
        }

        /// <summary>
        /// TaskWaypointMissed and TaskWaypointSuccess re-raise the active task's events with a null
        /// sender. TaskRefresh is raised by processSetTask.
        /// </summary>
        public event EventHandler TaskWaypointMissed;
        public event EventHandler TaskWaypointSuccess;
        public event EventHandler TaskRefresh;
        private void ActiveTask_WaypointSuccess(object sender, EventArgs e)
        {
            TaskWaypointSuccess?.Invoke(null, EventArgs.Empty);
        }

        private void ActiveTask_WaypointMissed(object sender, EventArgs e)
        {
            TaskWaypointMissed?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Writes the task's .pln, .wpr weather preset and .txt info into taskPath, each only when
        /// its data is non-empty. With IsCopyTaskFilesToSimFolder, the .pln and .wpr are also
        /// copied into the simulator folders, but only when no file of that name exists there.
        /// Errors propagate to the caller.
        /// </summary>
        private void saveTask(TrackerTaskItem taskItem, string taskPath)
        {
            try
            {

                if (!String.IsNullOrWhiteSpace(taskItem.TASKDATA))
                {
                    // Every target path goes through pathInFolder, so a task or weather name
                    // containing .. or a rooted path throws instead of writing elsewhere.
                    string plnFile = pathInFolder(taskPath, taskItem.TASK + ".pln");
                    System.IO.File.WriteAllText(plnFile, taskItem.TASKDATA);
                    if (IsCopyTaskFilesToSimFolder)
                    {
                        string simPlnFile = pathInFolder(Sim.FolderLocalstate, taskItem.TASK + ".pln");
                        if (!System.IO.File.Exists(simPlnFile))
                        {
                            System.IO.File.Copy(plnFile, simPlnFile);
                        }
                    }
                }
                if(!String.IsNullOrWhiteSpace(taskItem.WEATHERDATA))
                {
                    string wprFile = pathInFolder(taskPath, taskItem.WEATHER + ".wpr");
                    System.IO.File.WriteAllText(wprFile, taskItem.WEATHERDATA);
                    if (IsCopyTaskFilesToSimFolder)
                    {
                        string simWprFile = pathInFolder(Sim.FolderWeatherPreset, taskItem.WEATHER + ".wpr");
                        if (!System.IO.File.Exists(simWprFile))
                        {
                            System.IO.File.Copy(wprFile, simWprFile);
                        }
                    }
                }
                if(!String.IsNullOrWhiteSpace(taskItem.TASKINFO))
                {
                    System.IO.File.WriteAllText(pathInFolder(taskPath, taskItem.TASK + ".txt"), taskItem.TASKINFO);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Joins name onto baseDir and throws UnauthorizedAccessException unless the resolved path
        /// is baseDir itself or lies under it, compared case-insensitively. An empty baseDir means
        /// the current directory. Example: baseDir C:\Tasks with name ..\x resolves to C:\x, which
        /// lacks the C:\Tasks\ prefix, so it throws. The unresolved combined path is what gets
        /// returned.
        /// </summary>
        private static string pathInFolder(string baseDir, string name)
        {
            string combined = System.IO.Path.Combine(baseDir, name);
            string root = System.IO.Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
            // The trailing separator stops a sibling folder such as C:\TasksOld from passing the
            // prefix test.
            string prefix = root.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) ? root : root + System.IO.Path.DirectorySeparatorChar;
            string full = System.IO.Path.GetFullPath(combined);
            if (!full.Equals(root.TrimEnd(System.IO.Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase)
                && !full.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException("Path is outside of folder: " + name);
            }
            return combined;
        }

        /// <summary>
        /// Check Server reachable and GroupName found
        /// </summary>
        public TrackerTaskItem CheckServerStatus()
        {
            // Maps the group request to three flags. An exception means offline; an item without
            // GN means no group; a GN with or without TASK decides whether a task exists. When the
            // group is gone, a downloaded task item is cleared but a local one is kept.
            TrackerTaskItem ret = new TrackerTaskItem();
            try
            {
                ret = GetGroupFromServer();
                if (String.IsNullOrWhiteSpace(ret.GN))
                {
                    IsServerGroupExists = false;
                    IsServerTaskExists = false;
                    if(!IsTaskLocal)
                    {
                        ActiveTaskItem.Clear();
                    }
                }
                else
                {
                    if(String.IsNullOrWhiteSpace(ret.TASK))
                    {
                        IsServerGroupExists = true;
                        IsServerTaskExists = false;
                    }
                    else
                    {
                        IsServerGroupExists = true;
                        IsServerTaskExists = true;
                    }
                }
                IsServerOnline = true;
            }
            catch (Exception)
            {
                IsServerOnline = false;
                IsServerTaskExists = false;
                IsServerGroupExists = false;
            }
            return ret;
        }

        /// <summary>
        /// Parses TASKDATA into a Task to attach its JSON form, fills a missing group with
        /// GroupName, always sets the local pilot ID, and posts the item. Returns the reply body,
        /// or HttpFalse after logging any failure, including a parse failure.
        /// </summary>
        public string SetTaskToServer(TrackerTaskItem newTask)
        {
            string ret = HttpFalse;
            try
            {
                Task task = new Task(newTask.TASKDATA, GroupName, Version);
                newTask.TASKDATAJSON = TaskToJson(task);
                newTask.GN = String.IsNullOrWhiteSpace(newTask.GN) ? GroupName : newTask.GN;
                newTask.ID = PilotID;
                var json = TrackerTaskItemToJson(newTask);

                var httpWebRequest = System.Net.WebRequest.Create(httpURL + "/" + httpSendSetTask);
                httpWebRequest.Method = "POST";
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Timeout = requestTimeout;

                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(json);
                }

                using (var httpResponse = httpWebRequest.GetResponse())
                using (var stream = httpResponse.GetResponseStream())
                using (var reader = new StreamReader(stream))
                {
                    ret = reader.ReadToEnd();
                }
                return ret;
            }
            catch (Exception ex)
            {
                Log.AddError(ex, "SetTaskToServer");
            }
            finally
            {
            }
            return ret;
        }

        /// <summary>
        /// Handles a task command received as JSON, matching the command name case-insensitively.
        /// UPLOAD raises TaskRefresh, hashes the secret and forwards the item to the server,
        /// returning its reply. SET saves the files locally, loads the .pln as the active task and
        /// returns HttpTrue. Any other command, a failed load or an exception returns HttpFalse.
        /// </summary>
        public string processSetTask(string jsonData)
        {
            try
            {
                TrackerTaskItem taskItem = JsonToTaskItem(jsonData);

                if (taskItem.CMD.ToUpper() == TrackerTaskCmd.UPLOAD.ToString())
                {
                    TaskRefresh?.Invoke(this, EventArgs.Empty);
                    taskItem.SECRET = Encryption.CreateMD5Hash(taskItem.SECRET);
                    taskItem.ID = PilotID;
                    return SetTaskToServer(taskItem);
                }
                else if (taskItem.CMD.ToUpper() == TrackerTaskCmd.SET.ToString())
                {
                    // Save received task
                    string taskPath = pathInFolder(TaskFolder, taskItem.TASK);
                    if (!System.IO.Directory.Exists(taskPath)) { System.IO.Directory.CreateDirectory(taskPath); }
                    // saveTask throws if the name escapes TaskFolder, and the catch below turns
                    // that into HttpFalse.
                    saveTask(taskItem, taskPath);


                    // Load and send to active task
                    if (GetTaskFromLocal(System.IO.Path.Combine(taskPath, taskItem.TASK + ".pln")))
                    {
                        // GetTaskFromLocal cleared ActiveTaskItem, so the group, weather and info
                        // from the command are copied back only after it succeeds.
                        GroupName = String.IsNullOrWhiteSpace(taskItem.GN) ? GroupName : taskItem.GN;
                        ActiveTaskItem.GN = GroupName;
                        ActiveTask.GN = GroupName;
                        ActiveTaskItem.WEATHER = taskItem.WEATHER;
                        ActiveTaskItem.WEATHERDATA = taskItem.WEATHERDATA;
                        ActiveTaskItem.TASKINFO = taskItem.TASKINFO;
                        // The task is reset after loading, and IsSetGroupFromAPI is true only
                        // around the TaskRefresh call.
                        ActiveTask?.Reset();
                        IsSetGroupFromAPI = true;
                        TaskRefresh?.Invoke(this, EventArgs.Empty);
                        IsSetGroupFromAPI = false;
                        return HttpTrue;
                    }
                }
                return HttpFalse;
            }
            catch (Exception ex)
            {
                Log.AddError(ex);
                IsSetGroupFromAPI = false;
                return HttpFalse;
            }
        }

        /// <summary>
        /// Check file size before sending to server
        /// </summary>
        public bool checkSize(string filename)
        {
            // A missing or unreadable file also returns false. With the default limit, a
            // 1,048,577-byte file fails and a 1,048,576-byte file passes.
            try
            {
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(filename);
                if (fileInfo.Length > maxFileSize)
                {
                    return false;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }

        }

        /// <summary>
        /// Copy Directory and subdirectories
        /// </summary>
        public bool CopyDirectory(string sourceDir, string destDir) 
        { 
            // Copies the files first, overwriting any at the destination, then recurses into each
            // subdirectory. Returns false if the source is missing or the top-level copy throws.
            try 
            { 
                if (!Directory.Exists(sourceDir)) 
                {
                    Log.AddError("Source dir not exists: "+sourceDir);
                    return false;
                } 
                if (!Directory.Exists(destDir)) 
                { 
                    Directory.CreateDirectory(destDir); 
                } 
                string[] files = Directory.GetFiles(sourceDir); foreach (string file in files) 
                { 
                    string name = Path.GetFileName(file); 
                    string dest = Path.Combine(destDir, name); 
                    File.Copy(file, dest, true); 
                } 
                string[] dirs = Directory.GetDirectories(sourceDir); 
                foreach (string dir in dirs) 
                {  
                    string name = Path.GetFileName(dir); 
                    string dest = Path.Combine(destDir, name); 
                    CopyDirectory(dir, dest); 
                } 
                return true;
            } 
            catch (Exception ex) 
            {
                Log.AddError(ex);
                return false;
            } 
        }

        /// <summary>
        /// Deletes the files first, then recurses into subdirectories, so each Directory.Delete
        /// call finds its folder empty. A missing folder or any failure is logged rather than
        /// thrown, and files removed before a failure stay removed.
        /// </summary>
        public void RemoveDirectory(string dirPath) 
        { 
            try 
            { 
                if (Directory.Exists(dirPath)) 
                { 
                    // Get all files in the directory 
                    string[] files = Directory.GetFiles(dirPath); 
                    foreach (string file in files) 
                    { 
                        File.Delete(file); 
                    } 
                    // Get all subdirectories in the directory 
                    string[] subDirs = Directory.GetDirectories(dirPath); 
                    foreach (string subDir in subDirs) 
                    { 
                        // Recursively delete the contents of the subdirectory 
                        RemoveDirectory(subDir); 
                    } 
                    // Delete the directory itself 
                    Directory.Delete(dirPath); 
                } 
                else 
                { 
                    Log.AddError("Directory not found: " + dirPath); 
                } 
            } 
            catch (Exception ex) 
            {
                Log.AddError(ex);
            }
        }
    }
}
