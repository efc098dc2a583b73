/*
 * Lists group flying events that the shared WSG object fetches, or takes a task number the user
 * types. It turns the chosen task into a WSGEventArgs and raises it through WSGTaskSelected.
 * Choosing a list entry, or loading a typed number with Get Info, fills the details box and
 * enables Select. Select downloads the task package into TempDPHX under the download folder,
 * extracts its .pln, .wpr and .dph entries into an Extracted subfolder, and reads the event link
 * from the .dph XML. The None and Manual toggles reset the list selection, the details and the
 * status image. lbWSGEvents and the WSGEvents field are filled in the same order, so a list index
 * also indexes WSGEvents.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace BelriVik
{
    public partial class WSGTab : UserControl
    {
        /// <summary>
        /// Every request URL appends a php path to this base, so it must keep its trailing slash.
        /// </summary>
        private static string wsgServer => WSG.wsgServer;
        /// <summary>
        /// When this names an existing file, getDPHXFileFromWSGAndProcessIt processes that file
        /// instead of downloading; when it is empty, it always downloads.
        /// </summary>
        private string _dphxFilePathAsParameter = string.Empty;
        /// <summary>
        /// Root folder for TempDPHX; it stays empty until setDownloadFolder is called.
        /// </summary>
        private string _downloadFolder = string.Empty;
        private int _curentSelectedIndexEvent = -1;      
        /// <summary>
        /// Holds the events in the same order as the lbWSGEvents items, so a list box index selects
        /// the matching entry here.
        /// </summary>
        List<WSGNewsEntry> WSGEvents = new List<WSGNewsEntry>();
        /// <summary>
        /// Supplies the event list, the current selection and date formatting; write and
        /// getWSGEvents dereference it without a null check.
        /// </summary>
        private WSG _wsg = null;

        /// <summary>
        /// Raised only after processDPHXFile returns a result; handlers receive the group name, the
        /// extracted paths and the event link.
        /// </summary>
        public event EventHandler<WSGEventArgs> WSGTaskSelected;

        public WSGTab(WSG wsg)
        {
            InitializeComponent();
            _wsg = wsg;
            _dphxFilePathAsParameter = wsg.DPHXFileInTemp;
        }

        private void WSGTab_Load(object sender, EventArgs e)
        {
            // Checking None runs its CheckedChanged handler, so the tab opens with empty fields
            // and the red status image.
            optWSGNone.Checked = true;
        }

        private void btnWSGRefreshEventList_Click(object sender, EventArgs e)
        {
            getWSGEvents();
        }

        private void write()
        {
            // An EntrySeqID of 0 marks an event with no published task: the details still show,
            // but the ID box shows "--" and Select stays disabled because Select parses that box
            // as an integer.
            if (_wsg.Selected.EntrySeqID == 0)
            {
                lblWSGTaskDetails.Text = _wsg.Selected.Subtitle + Environment.NewLine + "Group: " + _wsg.Selected.Credits + Environment.NewLine + formatDescription(_wsg.Selected.Comments) + Environment.NewLine + "Event published on " + _wsg.retrieveFormattedDate(_wsg.Selected.Published.ToLocalTime(), false);
                txtWSGTaskID.Text = "--";
                btnWSGDownloadAndSet.Enabled = false;
                lblWSGTaskFetchMessage.Text = "Not yet published";
            }
            else
            {
                lblWSGTaskDetails.Text = _wsg.Selected.Subtitle + Environment.NewLine + "Group: " + _wsg.Selected.Credits + Environment.NewLine + formatDescription(_wsg.Selected.Comments) + Environment.NewLine + "Event published on " + _wsg.retrieveFormattedDate(_wsg.Selected.Published.ToLocalTime(), false);
                txtWSGTaskID.Text = string.Format("{0}", _wsg.Selected.EntrySeqID);
                btnWSGDownloadAndSet.Enabled = true;
                lblWSGTaskFetchMessage.Text = "Available";
            }
        }
      
        /// <summary>
        /// Also fires with index -1 when the selection is cleared; _wsg.Selected is then left
        /// unchanged and write repaints the details from it.
        /// </summary>
        private void lbWSGEvents_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lbWSGEvents.SelectedIndex > -1)
            {
                _wsg.Selected = WSGEvents[lbWSGEvents.SelectedIndex];
                // Picking a listed event leaves manual mode: the ID panel is disabled, both
                // toggles are unchecked, and the status stays red until Select succeeds.
                pnlWSGManualTask.Enabled = false;
                optWSGManual.Checked = false;
                optWSGNone.Checked = false;
                SetTaskSelectedStatus(false);
            }
            write();
        }

        /// <summary>
        /// Fetches a typed task's details and writes them to the details box. A reply with fewer
        /// than two keys, an HTTP error or any other exception clears both the ID box and the
        /// details. btnWSGManualTaskLoad_Click reads the emptied ID box as "Not found". Error text
        /// goes only to the console.
        /// </summary>
        private void getTaskDetails(int entrySeqID)
        {
            string url = string.Format("{0}php/GetTaskDetails.php?entrySeqID={1}", wsgServer, entrySeqID);
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "GET";

            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    using (var responseStream = new StreamReader(response.GetResponseStream()))
                    {
                        string responseContent = responseStream.ReadToEnd();
                        var taskData = JsonConvert.DeserializeObject<Dictionary<string, object>>(responseContent);

                        if (taskData != null && taskData.Count > 1)
                        {
                            // Missing keys fall back to placeholder text; any exception raised
                            // while reading the values lands in the general catch below and clears
                            // the fields.
                            string title = taskData.ContainsKey("Title") ? taskData["Title"].ToString() : "Unknown Title";
                            string description = taskData.ContainsKey("ShortDescription") ? taskData["ShortDescription"].ToString() : "No Description Available";
                            DateTime lastUpdate;

                            // Parse the LastUpdate field
                            if (taskData.ContainsKey("LastUpdate") && DateTime.TryParse(taskData["LastUpdate"]?.ToString(), out lastUpdate))
                            {
                                // Success
                            }
                            else
                            {
                                // Fallback to the current date  
                                lastUpdate = DateTime.Now;
                            }

                            // Format and display the task details
                            lblWSGTaskDetails.Text = title + Environment.NewLine + "Not in a group event! (WSG" + entrySeqID.ToString() + ")" + Environment.NewLine
                                                      + formatDescription(description) + Environment.NewLine
                                                      + "Last updated on " + retrieveFormattedDate(lastUpdate.ToLocalTime(), true);
                        }
                        else
                        {
                            txtWSGTaskID.Text = string.Empty;
                            lblWSGTaskDetails.Text = string.Empty;                            
                        }
                    }
                }
            }
            catch (WebException webEx)
            {
                // webEx.Response is null when no HTTP reply arrived, for example on a connection
                // failure, so the body is read only when a reply exists.
                using (var errorResponse = (HttpWebResponse)webEx.Response)
                {
                    txtWSGTaskID.Text = string.Empty;
                    lblWSGTaskDetails.Text = string.Empty;

                    if (errorResponse != null)
                    {
                        using (var errorStream = new StreamReader(errorResponse.GetResponseStream()))
                        {
                            string errorContent = errorStream.ReadToEnd();
                            Console.WriteLine("HTTP Error: " + errorContent);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                txtWSGTaskID.Text = string.Empty;
                lblWSGTaskDetails.Text = string.Empty;

                Console.WriteLine("An error occurred: " + ex.Message);
            }
        }

        /// <summary>
        /// Replaces every "($*$)" marker with a line break; for example "Line A($*$)Line B" becomes
        /// two lines.
        /// </summary>
        private string formatDescription(string description)
        {
            return description.Replace("($*$)", Environment.NewLine);
        }


        private void getWSGEvents()
        {
            // The previous event is remembered by Key, so it can be reselected after the rebuild
            // even if its position changes.
            string previousSeletedKey = _wsg.Selected?.Key;

            // Refreshes _wsg.WSGEvents, which the loop below copies into the list box and into
            // WSGEvents.
            _wsg.getEvents();

            lbWSGEvents.Items.Clear();
            WSGEvents.Clear();
            int newSeletedIndex = -1;
          
            foreach (WSGNewsEntry entry in _wsg.WSGEvents)
            {
                DateTime taskDateTime = entry.EventDate.Value.ToLocalTime();
                string taskDateTimeString = retrieveFormattedDate(taskDateTime, false);
                // For example, title "Race", a formatted date "5 Mar 18:00" and credits "Team A"
                // give "Race of 5 Mar 18:00 (Team A)".
                string taskName = entry.Title + " of " + taskDateTimeString + " (" + entry.Credits + ")";

                // Fill the dropdown with the entry
                WSGEvents.Add(entry);
                lbWSGEvents.Items.Add(taskName);
                                
                // Set the index of this event in the dropdown
                entry.IndexInDropDown = lbWSGEvents.Items.Count;
                                
                // retains the previous selected index
                if (entry.Key == previousSeletedKey)
                {
                    // Count - 1 is the index of the item just added.
                    newSeletedIndex = lbWSGEvents.Items.Count - 1;
                }
            }
            // Stays -1 when there was no previous selection or its key is gone. Setting a
            // non-negative index fires SelectedIndexChanged, which updates _wsg.Selected and the
            // details.
            lbWSGEvents.SelectedIndex = newSeletedIndex;

        }

        private List<WSGNewsEntry> ConvertJsonToNewsEntries(string jsonResponse)
        {
            List<WSGNewsEntry> entries = new List<WSGNewsEntry>();
            var jsonResult = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonResponse);

            // Check if the "success" message exists
            if (jsonResult["status"].ToString() == "success")
            {
                entries = JsonConvert.DeserializeObject<List<WSGNewsEntry>>(jsonResult["data"].ToString());
            }
            else
            {
                throw new Exception(jsonResult["message"].ToString());
            }

            return entries;
        }

        /// <summary>
        /// Chooses day-first or month-first from the current culture's short date pattern and
        /// appends the culture's short time pattern. For example, with pattern "dd/MM/yyyy" and
        /// time "HH:mm", includeYear false gives "d MMM HH:mm", such as "5 Mar 18:30". With
        /// "M/d/yyyy" and "h:mm tt" it gives "Mar 5 6:30 PM".
        /// </summary>
        private string retrieveFormattedDate(DateTime date, bool includeYear)
        {
            System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.CurrentCulture;
            System.Globalization.DateTimeFormatInfo dtfi = ci.DateTimeFormat;

            // Short date pattern depends on the ordrer of date: day first or month first
            string shortDatePattern = string.Empty;

            // Only the first character is tested: a pattern that starts with 'd' counts as
            // day-first, and every other pattern, including year-first ones, gets month-first.
            if (ci.DateTimeFormat.ShortDatePattern.StartsWith("d"))
            {
                shortDatePattern = includeYear ? "d MMM yyyy" : "d MMM";
            }
            else
            {
                shortDatePattern = includeYear ? "MMM d yyyy" : "MMM d";
            }
            return date.ToString(shortDatePattern + " " + dtfi.ShortTimePattern);
        }

      
        /// <summary>
        /// Reloads the event list from the server each time it is called.
        /// </summary>
        public void wsgTabSelected()
        {
            getWSGEvents();
        }

        private void optWSGNone_CheckedChanged(object sender, EventArgs e)
        {
            if (optWSGNone.Checked)
            {
                optWSGManual.Checked = false;
                pnlWSGManualTask.Enabled = false;
                // When an item was selected, clearing the selection runs
                // lbWSGEvents_SelectedIndexChanged, whose write call refills the details and
                // enables Select from _wsg.Selected. The resets below must come after this line to
                // win.
                lbWSGEvents.SelectedIndex = -1;
                lblWSGTaskDetails.Text = string.Empty;
                txtWSGTaskID.Text = string.Empty;
                btnWSGDownloadAndSet.Enabled = false;
                lblWSGTaskFetchMessage.Text = string.Empty;
                SetTaskSelectedStatus(false);
            }
            
        }

        private void optWSGManual_CheckedChanged(object sender, EventArgs e)
        {
            if (optWSGManual.Checked)
            {
                optWSGNone.Checked = false;
                // Enables the ID box and Get Info; Select stays disabled until Get Info finds the
                // task.
                pnlWSGManualTask.Enabled = true;
                lbWSGEvents.SelectedIndex = -1;
                lblWSGTaskDetails.Text = string.Empty;
                txtWSGTaskID.Text = string.Empty;
                btnWSGDownloadAndSet.Enabled = false;
                lblWSGTaskFetchMessage.Text = string.Empty;
                SetTaskSelectedStatus(false);
                // Focus goes to the ID box so that Enter can trigger Get Info right away.
                txtWSGTaskID.Focus();
            }
        }

        /// <summary>
        /// Every path except a successful download in getDPHXFileFromWSGAndProcessIt passes false
        /// here.
        /// </summary>
        private void SetTaskSelectedStatus(bool green)
        {
            if (green)
            {
                pbWSGTaskSelectedStatus.Image = Properties.Resources.green;
            }
            else
            {
                pbWSGTaskSelectedStatus.Image = Properties.Resources.red;
            }
        }
        private void btnWSGManualTaskLoad_Click(object sender, EventArgs e)
        {
            if (txtWSGTaskID.Text != string.Empty)
            {
                // The KeyPress filter limits typed text to digits; pasted text that is no int
                // clears the box like an unknown task. Success is judged afterwards by whether
                // getTaskDetails left the ID box non-empty.
                if (int.TryParse(txtWSGTaskID.Text, out int entrySeqID))
                {
                    getTaskDetails(entrySeqID);
                }
                else
                {
                    txtWSGTaskID.Text = string.Empty;
                    lblWSGTaskDetails.Text = string.Empty;
                }
                if (txtWSGTaskID.Text != string.Empty)
                {
                    lblWSGTaskFetchMessage.Text = "Available";
                    btnWSGDownloadAndSet.Enabled = true;
                }
                else
                {
                    lblWSGTaskFetchMessage.Text = "Not found";
                    btnWSGDownloadAndSet.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Enter works like Get Info, and any other key that is neither a digit nor a control key
        /// is discarded.
        /// </summary>
        private void txtWSGTaskID_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Check if the pressed key is Enter
            if (e.KeyChar == '\r')
            {
                // Call the "Get Info" button click event
                btnWSGManualTaskLoad_Click(sender, EventArgs.Empty);
                e.Handled = true; // Prevent the beep sound
            }
            else if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar))
            {
                // Allow only numeric input and control keys (e.g., Backspace)
                e.Handled = true;
            }
        }

        private void btnWSGDownloadAndSet_Click(object sender, EventArgs e)
        {
            // The ID box holds either the typed number or the EntrySeqID that write put there for
            // a listed event. Text that is no int starts nothing.
            if (int.TryParse(txtWSGTaskID.Text, out int taskID))
            {
                string groupFromEvent = string.Empty;
                WSGNewsEntry selectedEvent = null;

                // Check if a specific event is selected in the list box
                if (lbWSGEvents.SelectedIndex > -1)
                {
                    // A listed event supplies its Credits as the group. For a manual task the
                    // group stays empty, so processDPHXFile uses the "WSG" task label as the group
                    // name.
                    selectedEvent = WSGEvents[lbWSGEvents.SelectedIndex];
                    groupFromEvent = selectedEvent.Credits;
                }
                                                                
                // Call the method to download and process the zip file
                getDPHXFileFromWSGAndProcessIt(taskID, groupFromEvent);                
            }
        }

        /// <summary>
        /// Downloads the package, hands it to processDPHXFile, and raises WSGTaskSelected when that
        /// returns a result. A non-OK status or any exception leaves dphxFilePath empty, so nothing
        /// is processed or raised.
        /// </summary>
        private void getDPHXFileFromWSGAndProcessIt(int taskID, string groupFromEvent)
        {
            bool success = false;

            // Construct the URL to fetch the DPHX file
            string url = string.Format("{0}php/GetTaskDPHX.php?entrySeqID={1}", wsgServer, taskID);

            string dphxFilePath = string.Empty;

            // Ensure the zip file is not already downloaded
            if (_dphxFilePathAsParameter == string.Empty || !File.Exists(_dphxFilePathAsParameter))
            {
                try
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                    request.Method = "GET";

                    using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    {
                        if (response.StatusCode == HttpStatusCode.OK)
                        {                            
                            // Save the zip file to the local zip folder                            
                            string wsgFolder = Path.Combine(_downloadFolder, "TempDPHX");
                            if (!Directory.Exists(wsgFolder))
                            {
                                Directory.CreateDirectory(wsgFolder);
                            }
                            // For example, task 1234 is saved as TempDPHX\WSG1234.dphx.
                            string localZipPath = Path.Combine(wsgFolder, string.Format("WSG{0}.dphx", taskID));
                                                        
                            using (Stream responseStream = response.GetResponseStream())
                            {                                
                                // FileMode.Create truncates any earlier copy of the same task, so
                                // a repeat download replaces it.
                                using (FileStream fileStream = new FileStream(localZipPath, FileMode.Create, FileAccess.Write))
                                {
                                    responseStream.CopyTo(fileStream);
                                }
                            }
                            
                            success = true;
                            dphxFilePath = localZipPath;                            
                        }
                    }
                }
                catch (Exception ex)
                {
                    dphxFilePath = string.Empty;
                    Console.WriteLine("Error retrieving DPHX file: " + ex.Message);
                }
            }
            else
            {
                dphxFilePath = _dphxFilePathAsParameter;
            }

            // If the .dphx file is available, process it
            // A "WSGNNNN" is seeded as a taskID if the current WSG event is not part of a group campaign
            if (dphxFilePath != string.Empty)
            {
                // For example, task 1234 with no group passes "WSG1234", and processDPHXFile uses
                // it as the group name.
                WSGEventArgs eventArgs = processDPHXFile(dphxFilePath, string.Format("WSG{0}", taskID), groupFromEvent);
                if (eventArgs != null)
                {
                    lblWSGTaskFetchMessage.Text = "Selected";                    
                    WSGTaskSelected?.Invoke(this, eventArgs);
                }
            }

            // success is set only by a download made in this call, so only that case shows the
            // green image.
            SetTaskSelectedStatus(success);
            
        }

        /// <summary>
        /// Opens the package as a zip archive, empties or creates an Extracted folder next to it,
        /// and extracts only entries ending in .pln, .wpr or .dph. When several entries share a
        /// kind, the last one wins. From the .dph XML it takes the text of the first
        /// URLGroupEventPost element. Any exception returns null, so no event is raised; a missing
        /// kind just leaves its string empty.
        /// </summary>
        private WSGEventArgs processDPHXFile(string dphxFilePath, string taskID, string groupFromEvent) 
        {
            string pln_path = string.Empty;
            string wpr_path = string.Empty;
            string urlGroupEventPost = string.Empty;
            string dphFile = string.Empty;

            try
            {
               
                using (FileStream zipToOpen = new FileStream(dphxFilePath, FileMode.Open, FileAccess.Read))
                using (ZipArchive archive = new ZipArchive(zipToOpen, ZipArchiveMode.Read))
                {
                   
                    // Extracted sits inside TempDPHX, next to the package, so Cleanup removes it
                    // too.
                    string extractPath = Path.Combine(Path.GetDirectoryName(dphxFilePath), "Extracted");

                    // Extracting the existing DHPX to the local working folder
                    if (!Directory.Exists(extractPath))
                    {
                        Directory.CreateDirectory(extractPath);
                    }
                    else
                    {
                        // The folder is emptied first so that files from an earlier task cannot be
                        // returned as this task's.
                        foreach (string file in Directory.GetFiles(extractPath))
                        {
                            File.Delete(file);
                        }
                        // Delete all subdirectories
                        foreach (string subDir in Directory.GetDirectories(extractPath))
                        {
                            Directory.Delete(subDir, true);
                        }
                    }
                                        
                    string extractRoot = Path.GetFullPath(extractPath);
                    // The trailing separator makes the prefix test exact; without it, a sibling
                    // such as "Extracted2" would also match "Extracted".
                    if (!extractRoot.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    {
                        extractRoot += Path.DirectorySeparatorChar;
                    }

                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        string extractedFilePath = Path.Combine(extractPath, entry.FullName);

                        // Only entries that resolve inside the extraction folder are extracted
                        if (!Path.GetFullPath(extractedFilePath).StartsWith(extractRoot, StringComparison.OrdinalIgnoreCase))
                        {
                            // Entries whose combined path resolves outside the folder, such as
                            // "../x.pln", are skipped without extracting.
                            continue;
                        }
                        
                        if (entry.FullName.EndsWith(".pln", StringComparison.OrdinalIgnoreCase))
                        {
                            entry.ExtractToFile(extractedFilePath, true);
                            pln_path = extractedFilePath;
                        }
                        else if (entry.FullName.EndsWith(".wpr", StringComparison.OrdinalIgnoreCase))
                        {
                            entry.ExtractToFile(extractedFilePath, true);
                            wpr_path = extractedFilePath;
                        }
                        else if (entry.FullName.EndsWith(".dph", StringComparison.OrdinalIgnoreCase))
                        {
                            entry.ExtractToFile(extractedFilePath, true);
                            dphFile = extractedFilePath;

                            if (File.Exists(extractedFilePath))
                            {
                                var dphXml = System.Xml.Linq.XDocument.Load(extractedFilePath);
                                // Searches the whole document; when no such element exists,
                                // urlGroupEventPost stays empty.
                                var urlGroupEventPostElement = dphXml.Descendants("URLGroupEventPost").FirstOrDefault();

                                if (urlGroupEventPostElement != null)
                                {
                                    urlGroupEventPost = urlGroupEventPostElement.Value;
                                }
                            }
                        }
                    }                   
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error processing DPHX file: " + ex.Message);
                return null;
            }

            // Determine the group name to use
            string groupName = string.Empty;

            // A group name from a listed event takes priority; manual tasks fall back to the "WSG"
            // task label.
            if (groupFromEvent == string.Empty)
            {
                groupName = taskID;
            }
            else
            {
                groupName = groupFromEvent;
            }
            
            return new WSGEventArgs(groupName, pln_path, wpr_path, urlGroupEventPost);
        }

        /// <summary>
        /// Call this before Select or Cleanup. With an empty folder, Path.Combine yields a TempDPHX
        /// path relative to the current directory.
        /// </summary>
        public void setDownloadFolder( string downloadFolder)
        {
            _downloadFolder = downloadFolder;
        }

        /// <summary>
        /// Deletes every file and subfolder inside TempDPHX, including packages and the Extracted
        /// folder, but keeps TempDPHX itself. The message appears even when the folder did not
        /// exist.
        /// </summary>
        private void btnWSGCleanup_Click(object sender, EventArgs e)
        {
            // Determine the TempDPHX folder path
            string tempDPHXFolder = Path.Combine(_downloadFolder, "TempDPHX");

            // Check if the folder exists
            if (Directory.Exists(tempDPHXFolder))
            {
                // Delete all files in the TempDPHX folder
                foreach (string file in Directory.GetFiles(tempDPHXFolder))
                {
                    File.Delete(file);
                }

                // Delete all subdirectories in the TempDPHX folder
                foreach (string subDir in Directory.GetDirectories(tempDPHXFolder))
                {
                    Directory.Delete(subDir, true);
                }
            }

            // Notify the user that the cleanup is complete
            MessageBox.Show("Cleanup completed!", "WSG Files Cleanup", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }        
    }
}
