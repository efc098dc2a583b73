/*
 * Talks to the WeSimGlide web service and prepares its task packages for use. getEvents loads the
 * current event news into WSGEvents, getTaskDetails builds a short text about one task and hands
 * it out through WSGServerGetTaskDetails, and getDPHXFileFromWSG downloads a task's DPHX package
 * into a temp folder under the task folder. processDPHXFile then opens such a package as a ZIP,
 * extracts its flight plan, weather preset and details file into an Extracted folder beside it,
 * and returns their paths with a group name and an event link. Failures go to WSGServerError and
 * the log; CleanUp empties the temp folder.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using static System.Net.Mime.MediaTypeNames;

namespace BelriVik
{
    public class WSG
    {
        /// <summary>
        /// getEvents assigns a new list here rather than filling the existing one.
        /// </summary>
        public List<WSGNewsEntry> WSGEvents = new List<WSGNewsEntry>();
        /// <summary>
        /// SelectedIndexEvent and Selected start at -1 and null, before any event is picked.
        /// </summary>
        public int SelectedIndexEvent = -1;
        public WSGNewsEntry Selected = null;
        /// <summary>
        /// Timeout in milliseconds for each request made here: event list, task details and package
        /// download.
        /// </summary>
        private int requestTimeout = 2000;
        private string _dphxTaskID = string.Empty;
        private string _dphxEventID = string.Empty;
        private string _dphxFileParameter = string.Empty;
        /// <summary>
        /// The start-up package's copy in the temp folder, which Select uses instead of downloading.
        /// </summary>
        public string DPHXFileInTemp { get; private set; } = string.Empty;
        
        public static string wsgServer = "https://wesimglide.org/";
        /// <summary>
        /// {0} takes the news type; getEvents passes 1.
        /// </summary>
        private static string wsgRetrieveNews => wsgServer + "php/RetrieveNewsWSG.php?newsType={0}";
        private string _downloadFolder = string.Empty;
        private string _tempDPHXFolder = string.Empty;

        public event EventHandler WSGServerError;
        public event EventHandler WSGServerGetTaskDetails;

        /// <summary>
        /// The constructor sets the folder paths and reads one optional start-up argument,
        /// parameter[1], of the form KEY=VALUE; no other argument is read.
        /// </summary>
        public WSG(string[] parameter, string TaskFolder)
        {
            Clear();
            _downloadFolder = Path.Combine(TaskFolder, "WSGTasks");
            _tempDPHXFolder = Path.Combine(_downloadFolder, "TempDPHX"); // separate extracted DPHX from tasks

            if (parameter.Length > 1 && !string.IsNullOrEmpty(parameter[1]))
            {   // weclome addon functionality
                System.Console.WriteLine("parameter " + parameter[1]);
                // Only the key is upper-cased: "wsgtaskid=123" gives key WSGTASKID and task ID
                // "123", and a file path keeps its case for File.Exists.
                string[] keyValue = parameter[1].Trim().Split('=');
                keyValue[0] = keyValue[0].ToUpper();
                // Exactly two parts are required; an argument with no '=' or with a second '=',
                // such as a path containing one, sets nothing.
                if (keyValue.Length == 2)
                {
                    if (keyValue[0] == "WSGTASKID") _dphxTaskID = keyValue[1];
                    if (keyValue[0] == "WSGEVENTID") _dphxEventID = keyValue[1];
                    if (keyValue[0] == "WSGDPHXFILE") _dphxFileParameter = keyValue[1];
                }
                // A named package file that exists is copied into the temp folder, overwriting a
                // same-named copy, so it sits where downloaded packages go; copy failures are
                // logged and construction goes on.
                if (File.Exists(_dphxFileParameter))
                {
                    try
                    {
                        // Ensure the temp folder exists
                        if (!Directory.Exists(_tempDPHXFolder))
                        {
                            Directory.CreateDirectory(_tempDPHXFolder);
                        }
                        // Copy the file from parameters to the temp folder
                        DPHXFileInTemp = Path.Combine(_tempDPHXFolder, Path.GetFileName(_dphxFileParameter));
                        File.Copy(_dphxFileParameter, DPHXFileInTemp, true);
                    }
                    catch (Exception e)
                    {
                        Log.AddError(e);
                    }
                }
            }
        }

        /// <summary>
        /// Clear empties the task and event IDs but leaves the file argument and folder paths; the
        /// constructor calls it before parsing.
        /// </summary>
        public void Clear()
        {
            _dphxTaskID = string.Empty;
            _dphxEventID = string.Empty;
        }

        public void Refresh()
        {
            getEvents();
        }

        /// <summary>
        /// Retrieves the current WSG events from the server into WSGEvents.
        /// </summary>
        public void getEvents()
        {
            // Fetches news type 1 into WSGEvents. Network and HTTP errors raise WSGServerError
            // with the exception message and are logged, keeping the old list; a reply that parses
            // badly or reports a non-success status yields an empty list, which replaces WSGEvents
            // without any error event.
            string url = string.Format(wsgRetrieveNews, 1);

            try
            {
                // send request
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "GET";
                request.ContentType = "application/json";
                request.Timeout = requestTimeout;
                string responseText = string.Empty;
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        responseText = reader.ReadToEnd();
                    }
                }
                // process answer
                WSGEvents = ConvertJsonToNewsEntries(responseText);
            }

            catch (Exception e)
            {
                WSGServerError?.Invoke(this, new WSGEventArgs(e.Message));
                Log.AddError(e, "GetWSGEvents");
            }
            finally
            {
            }
        }

        public void getTaskDetails(int taskID)
        {
            // Asks the server for one task's details by its sequence ID and reports the outcome
            // only through events: a text summary through WSGServerGetTaskDetails, or an error
            // text through WSGServerError.
            string url = $"{wsgServer}php/GetTaskDetails.php?entrySeqID={taskID}";
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "GET";
            request.Timeout = requestTimeout;

            string responseText = string.Empty;

            try
            {
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    responseText = reader.ReadToEnd();
                }

                if (!string.IsNullOrWhiteSpace(responseText))
                {
                    // Deserialize the JSON response to a dictionary or a relevant class
                    var details = JsonConvert.DeserializeObject<Dictionary<string, object>>(responseText);

                    // More than one key counts as a found task; an empty object or a one-key reply
                    // is reported as "ID n not found!".
                    if (details != null && details.Count > 1)
                    {
                        // Access the details dynamically or through specific keys
                        string title = details.ContainsKey("Title") ? details["Title"].ToString() : "Unknown Title";
                        string description = details.ContainsKey("ShortDescription") ? details["ShortDescription"].ToString() : "No Description Available";
                        // When LastUpdate is missing or cannot be parsed, the current local time
                        // is used instead.
                        if (!(details.ContainsKey("LastUpdate") && DateTime.TryParse(details["LastUpdate"]?.ToString(), out DateTime lastUpdate)))
                            lastUpdate = DateTime.Now;

                        // Update UI or other components
                        string msg = title + Environment.NewLine;
                        msg += "Not in a group event! (WSG" + taskID.ToString() + ")" + Environment.NewLine;
                        msg += formatDescription(description) + Environment.NewLine;
                        // ToLocalTime treats a parsed time without a kind as UTC and shifts it to
                        // local time, while the DateTime.Now fallback is already local and stays
                        // as it is.
                        msg += "Last updated on " + retrieveFormattedDate(lastUpdate.ToLocalTime(), true);

                        WSGServerGetTaskDetails?.Invoke(this, new WSGEventArgs(msg));
                    }
                    else
                    {
                        WSGServerGetTaskDetails?.Invoke(this, new WSGEventArgs(string.Format("ID {0} not found!", taskID)));
                    }
                }
                else
                {
                    // An empty or whitespace body is reported as an error rather than as a missing
                    // task.
                    WSGServerError.Invoke(this, new WSGEventArgs("no response/timeout"));
                }
            }
            catch (WebException webEx)
            {
                // With no response object (timeout, failed name lookup, refused connection) only
                // the exception message is available; otherwise the server's error body, such as a
                // 404 page, becomes the error text.
                if (webEx.Response == null)
                {
                    Console.WriteLine("HTTP Error: " + webEx.Message);
                    WSGServerError.Invoke(this, new WSGEventArgs(webEx.Message));
                    return;
                }
                // Handle HTTP errors like 404 Not Found
                using (HttpWebResponse errorResponse = (HttpWebResponse)webEx.Response)
                using (StreamReader reader = new StreamReader(errorResponse.GetResponseStream()))
                {
                    string errorResponseText = reader.ReadToEnd();
                    Console.WriteLine("HTTP Error: " + errorResponseText);
                    WSGServerError.Invoke(this, new WSGEventArgs(errorResponseText));
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("An error occurred: " + ex.Message);
                WSGServerError.Invoke(this, new WSGEventArgs(ex.Message));
            }
        }

        public bool getDPHXFileFromWSG(int taskID)
        {
            // Downloads a task's DPHX package as WSG followed by the task ID and ".dphx" in the
            // temp folder, e.g. task 42 gives WSG42.dphx, and returns true once that file exists.
            string url = $"{wsgServer}php/GetTaskDPHX.php?entrySeqID={taskID}";

            // Ensure the temp folder exists
            if (!Directory.Exists(_tempDPHXFolder))
            {
                Directory.CreateDirectory(_tempDPHXFolder);
            }
            string fullFileName = Path.Combine(_tempDPHXFolder, string.Format("WSG{0}.dphx", taskID));
            // A file already present is reused without contacting the server, so a package is
            // fetched once until CleanUp empties the folder.
            if (!File.Exists(fullFileName))
            {
                try
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                    request.Timeout = requestTimeout;
                    request.Method = "GET";

                    using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    {
                        // GetResponse throws a WebException for error statuses, which the catch
                        // turns into a logged error and WSGServerError; any other non-OK status
                        // falls through to false.
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            // Ensure directory exists
                            if (!Directory.Exists(_tempDPHXFolder))
                            {
                                Directory.CreateDirectory(_tempDPHXFolder); // Create if it doesn't exist
                            }

                            // Save the file from response stream
                            using (Stream responseStream = response.GetResponseStream())
                            using (FileStream fileStream = new FileStream(fullFileName, FileMode.Create, FileAccess.Write))
                            {
                                responseStream.CopyTo(fileStream);
                            }

                            return true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.AddError(ex);
                    // A partly written package is removed, so the next call downloads it again.
                    if (File.Exists(fullFileName)) File.Delete(fullFileName);
                    Console.WriteLine("Error retrieving DPHX file: " + ex.Message);
                    WSGServerError?.Invoke(this, new WSGEventArgs("Error retrieving DPHX file: " + ex.Message));
                }
            }
            else return true;
            return false;
        }
        /// <summary>
        /// Processes a DPHX file to extract PLN and WPR files, and extracts relevant information.
        /// Extracts the DPHX content into an "Extracted" subfolder, which is cleaned up before extraction.
        /// </summary>
        /// <param name="dphxFilePath">The path to the DPHX file.</param>
        /// <param name="taskID">The task ID to include in the extracted data.</param>
        /// <returns>A WSGEventArgs object containing the extracted PLN file, WPR file, URLGroupEventPost, or taskID.</returns>
        public WSGEventArgs processDPHXFile(string dphxFilePath, string taskID, string groupFromEvent)
        {
            // Returns null when the package cannot be opened or any extraction step throws, so
            // callers must check for null before reading the paths; a path for a file type the
            // package lacks comes back empty.
            string plnFile = string.Empty;
            string wprFile = string.Empty;
            string dphFile = string.Empty;
            string urlGroupEventPost = string.Empty;

            try
            {
                // Open the DPHX file as a ZIP archive
                using (FileStream dphxFileStream = new FileStream(dphxFilePath, FileMode.Open, FileAccess.Read))
                using (ZipArchive zipArchive = new ZipArchive(dphxFileStream, ZipArchiveMode.Read))
                {
                    // Create a subfolder named "Extracted" beside the DPHX file
                    string extractionFolder = Path.Combine(Path.GetDirectoryName(dphxFilePath), "Extracted");
                    // The Extracted folder is emptied on every call, so files from the previous
                    // package never mix with this one, and paths returned earlier may no longer
                    // exist.
                    if (!Directory.Exists(extractionFolder))
                    {
                        Directory.CreateDirectory(extractionFolder);
                    }
                    else
                    {
                        // Remove existent files or directories
                        foreach (string file in Directory.GetFiles(extractionFolder))
                        {
                            File.Delete(file); // Delete file
                        }
                        foreach (string dir in Directory.GetDirectories(extractionFolder))
                        {
                            Directory.Delete(dir, true); // Delete directory and its contents
                        }
                    }

                    // The trailing separator makes the prefix test below exact: without it, a
                    // sibling folder such as Extracted2 would also pass as inside Extracted.
                    string extractionRoot = Path.GetFullPath(extractionFolder);
                    if (!extractionRoot.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    {
                        extractionRoot += Path.DirectorySeparatorChar;
                    }

                    // Loop through the entries in the archive
                    foreach (ZipArchiveEntry entry in zipArchive.Entries)
                    {
                        // Define the full path for the extracted file within the subfolder
                        string extractedFilePath = Path.Combine(extractionFolder, entry.FullName);

                        // Skip entries that would end up outside the subfolder
                        if (!Path.GetFullPath(extractedFilePath).StartsWith(extractionRoot, StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }

                        // Process PLN file (PLAN,FLIGHTPLAN)
                        if (entry.FullName.EndsWith(".pln", StringComparison.OrdinalIgnoreCase))
                        {
                            // Only .pln, .wpr and .dph entries are extracted, each overwriting an
                            // earlier file at the same path; with several entries of one type, the
                            // last one's path is returned.
                            entry.ExtractToFile(extractedFilePath, true);
                            plnFile = extractedFilePath;
                        }
                        // Process WPR file
                        else if (entry.FullName.EndsWith(".wpr", StringComparison.OrdinalIgnoreCase))
                        {
                            entry.ExtractToFile(extractedFilePath, true);
                            wprFile = extractedFilePath;
                        }
                        // Process DPHX file for reading and extract URLGroupEventPost (DETAILS,INFORMATION,INSTRUCTIONS)
                        else if (entry.FullName.EndsWith(".dph", StringComparison.OrdinalIgnoreCase))
                        {
                            entry.ExtractToFile(extractedFilePath, true);
                            dphFile = extractedFilePath;

                            // Parse the data.dph file (XML format) to extract URLGroupEventPost
                            if (File.Exists(extractedFilePath))
                            {
                                // The details file is XML; the first URLGroupEventPost element at
                                // any depth, in no namespace, supplies the event link, and without
                                // one the link stays empty.
                                XDocument xmlDoc = XDocument.Load(extractedFilePath);
                                var urlGroupEventPostElement = xmlDoc.Descendants("URLGroupEventPost").FirstOrDefault();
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
                System.Console.WriteLine("Error processing DPHX file: " + ex.Message);
                return null;
            }

            // task id except it shows the group id
            string groupname = string.Empty;
            // An empty groupFromEvent falls back to the task ID as group name; any other value,
            // null included, is passed through unchanged.
            if (groupFromEvent == string.Empty) groupname = taskID;
            else groupname = groupFromEvent;

            // Return all the necessary information via direct assignment
            return new WSGEventArgs(groupname, plnFile, wprFile, urlGroupEventPost);
        }

        /// <summary>
        /// Retrieves the formatted date and time in the current culture.
        /// </summary>
        /// <param name="date">The date to be formatted.</param>
        /// <param name="includeYear">Determines whether or not to include the year in the returned value.</param>
        /// <returns>A string representation of the date.</returns>
        public string retrieveFormattedDate(DateTime date, bool includeYear)
        {
            // Chooses day-first or month-first order from the culture's short date pattern and
            // appends its short time pattern: a pattern starting with d gives "d MMM yyyy", while
            // en-US "M/d/yyyy" gives "MMM d yyyy h:mm tt"; a year-first pattern also lands in the
            // month-first branch.
            System.Globalization.CultureInfo cultureInfo = System.Globalization.CultureInfo.CurrentCulture;
            System.Globalization.DateTimeFormatInfo dateInfo = cultureInfo.DateTimeFormat;
            string dateFormat;

            // Extract the day/month from the date pattern.
            if (cultureInfo.DateTimeFormat.ShortDatePattern.StartsWith("d"))
                dateFormat = includeYear ? "d MMM yyyy" : "d MMM";
            else
                dateFormat = includeYear ? "MMM d yyyy" : "MMM d";

            return date.ToString(dateFormat + " " + dateInfo.ShortTimePattern);
        }

        /// <summary>
        /// Expects a JSON object with a status field: "success" makes its data array, re-serialised
        /// to text, the new list; any other status throws with the server's message, and that
        /// throw, a missing key or bad JSON all end in an empty list.
        /// </summary>
        private List<WSGNewsEntry> ConvertJsonToNewsEntries(string jsonResponse)
        {
            try
            {
                List<WSGNewsEntry> newsEntries = new List<WSGNewsEntry>();

                // Parse JSON response
                var responseObject = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonResponse);

                if (responseObject["status"].ToString() == "success")
                {
                    // Assuming "data" is an array of news entries
                    newsEntries = JsonConvert.DeserializeObject<List<WSGNewsEntry>>(responseObject["data"].ToString());
                }
                else
                {
                    throw new Exception(responseObject["message"].ToString());
                }

                return newsEntries;
            }
            catch (Exception)
            {
                return new List<WSGNewsEntry>(); // Return empty on failure
            }
        }

        private string formatDescription(string description)
        {
            // Replaces each literal ($*$) marker with a line break, e.g. "Lift($*$)Wind" becomes
            // two lines.
            return description.Replace(@"($*$)", Environment.NewLine);
        }

        /// <summary>
        /// Empties the temp folder, downloaded packages and the Extracted folder included, but
        /// keeps the folder itself; the first failure, such as a locked file, silently ends the
        /// cleanup.
        /// </summary>
        public void CleanUp()
        {
            try
            {
                if (Directory.Exists(_tempDPHXFolder))
                {
                    foreach (string file in Directory.GetFiles(_tempDPHXFolder))
                    {
                        File.Delete(file); // Delete file
                    }
                    foreach (string dir in Directory.GetDirectories(_tempDPHXFolder))
                    {
                        Directory.Delete(dir, true); // Delete directory and its contents
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Represents a WSG News entry object.
    /// </summary>
    public class WSGNewsEntry
    {
        public string Key { get; set; }
        public DateTime Published { get; set; }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public string Comments { get; set; }
        public string Credits { get; set; }
        public DateTime? EventDate { get; set; }
        public string News { get; set; }
        public int? NewsType { get; set; }
        public string TaskID { get; set; }
        public int? EntrySeqID { get; set; }
        public string URLToGo { get; set; }
        public int? IndexInDropDown { get; set; }
        /// <summary>
        /// True when EventDate lies between 30 minutes in the past and 2 hours ahead of now in UTC:
        /// 90 minutes ahead passes, 45 minutes ago fails the -30 test, 3 hours ahead fails the
        /// 2-hour test, and no date gives false.
        /// </summary>
        public bool IsWithin2HoursOfEvent
        {
            get
            {
                DateTime currentTime = DateTime.UtcNow;

                if (EventDate.HasValue)
                {
                    // The subtraction ignores DateTime kind, so EventDate is compared as if it
                    // were UTC.
                    TimeSpan timeDifference = EventDate.Value - currentTime;
                    if (Math.Abs(timeDifference.TotalHours) <= 2 && timeDifference.TotalMinutes >= -30)
                    {
                        return true;
                    }
                }

                return false; // Return false for EventDate > 2 hours away or started more than 30 minutes ago
            }
        }
    }

    /// <summary>
    /// Carries one of three payloads, matching its constructors: extracted package paths with a
    /// group name and link, an event list, or a message; fields a constructor does not set keep
    /// their defaults, an empty list, an empty Message or null strings.
    /// </summary>
    public class WSGEventArgs : EventArgs
    {
        public List<WSGNewsEntry> WSGEvents = new List<WSGNewsEntry>();
        public string Message { get; set; } = string.Empty;
        public string GroupName { get; set; }
        public string PLNFilePath { get; set; }
        public string WPRFilePath { get; set; }
        public string EventURL { get; set; }

        // Constructor to receive direct string values
        public WSGEventArgs(string groupName, string plnFilePath, string wprFilePath, string eventURL)
        {
            GroupName = groupName;
            PLNFilePath = plnFilePath;
            WPRFilePath = wprFilePath;
            EventURL = eventURL;
        }

        public WSGEventArgs(List<WSGNewsEntry> WSGEvents)
        {
            this.WSGEvents = WSGEvents;
        }

        public WSGEventArgs(string Message)
        {
            this.Message = Message;
        }
    }
}
