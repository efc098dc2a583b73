/*
 * Collects a flight's track points in memory and saves them as a JSON file. Initialize must run
 * first to create the Flight. Add is then fed tracker readings with an event: Departure starts
 * recording, and Arrival or ConnectionLost stops it. Stop stamps the end time and calls Write,
 * which serializes the flight into PathFlights and then drops it, so the next flight needs
 * Initialize again. The static flight, IsRecording and IsPause are shared by all members.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.IO.Compression;

namespace BelriVik
{
    public static class Recorder
    {
        /// <summary>
        /// null before Initialize and after a successful Write; Start and Stop dereference it
        /// without a check.
        /// </summary>
        private static Flight flight = null;

        public static bool IsRecording { get; private set; } = false;
        public static bool IsPause { get; private set; } = false;
        public static string PathFlights { get; set; } = "";
        private static TrackPoint lastTP = null;
        public static event EventHandler RecorderStartet;
        public static event EventHandler RecorderPaused;
        public static event EventHandler RecorderStopped;

        public static void Initialize(Task taskplan, string AC, string MODEL, string ID, string NAME, string GN)
        {
            flight = new Flight
            {
                Taskplan = taskplan,
                AC = AC,
                MODEL = MODEL,
                ID = ID,
                NAME = NAME,
                GN = GN
            };
            lastTP = null;
        }

        public static void Start()
        {
            // A repeated Start keeps the first start time.
            if (IsRecording)
                return;

            IsRecording = true;
            IsPause = false;
            flight.StartTimeRecording = DateTime.UtcNow;
            // Add overwrites Departure with its own UtcNow right after calling Start.
            flight.Departure = flight.StartTimeRecording;
        }

        public static void Pause()
        {
            // Pause toggles, so a second call resumes; Start clears the flag.
            IsPause = !IsPause;
        }

        public static void Stop()
        {
            IsRecording = false;
            flight.EndTimeRecording = DateTime.UtcNow;
            Write();
        }

        public static void Add(TrackerItem Item, TrackEvent e)
        {
            // Start runs before the recording check, so the departure reading itself becomes the
            // first point. If recording was already on, Departure and LV are still overwritten.
            if (e == TrackEvent.Departure)
            {
                Start();
                flight.Departure = DateTime.UtcNow;
                flight.LV = Item.LV;
                Log.AddDebug("Recorder Start");
            }

            // While paused, event points are dropped too, so TaskStart, TaskFinish and Arrival set
            // no time, and an Arrival does not stop recording.
            if (!IsRecording || IsPause)
                return;

            // The nested Location = { ... } initializer sets members on the Location object that
            // TrackPoint already holds; it does not create one.
            TrackPoint tp = new TrackPoint
            {
                Location =
                {
                    Latitude = Item.LAT,
                    Longitude = Item.LON,
                    Altitude = Item.MSL
                },
                AGL = Item.AGL,
                GS = Item.GS,
                IAS = Item.IAS,
                TAS = Item.TAS,
                VS = Item.VS,
                TW = Item.TW,
                WD = Item.WD,
                WV = Item.WV,
                FLAPS = Item.FLAPS,
                MC = Item.MC,

                TH = Item.TH,
                TSK_DIS = Item.TSK_DIS,
                TSK_AVG = Item.TSK_AVG,
                TSK_DIS_ALL = Item.TSK_DIS_ALL,
                TSK_DIS_PATH = Item.TSK_DIS_PATH,
                TSK_AVG_PATH = Item.TSK_AVG_PATH,
                TSK_NEXT = Item.TSK_NEXT,
                TSK_DIS_WP = Item.TSK_DIS_WP,
                TSK_TIME = Item.TSK_TIME,

                Event = e
            };

            flight.Track.Add(tp);
            if (e == TrackEvent.TaskStart)
                flight.TaskStart = DateTime.UtcNow;

            if (e == TrackEvent.TaskFinish)
                flight.TaskFinish = DateTime.UtcNow;

            if (e == TrackEvent.Arrival || e == TrackEvent.ConnectionLost)
            {
                flight.Arrival = DateTime.UtcNow;
                // After Stop the flight is gone, so later points are ignored until a Departure,
                // which needs a prior Initialize.
                Stop();
                Log.AddDebug("Recorder Stopped");
            }
        }
        public static void Write()
        {
            try
            {
                // Prüfen, ob der Pfad existiert, falls nicht, erstellen
                if (!Directory.Exists(PathFlights))
                {
                    // While PathFlights is still "", CreateDirectory throws; the catch logs it and
                    // the flight is kept.
                    Directory.CreateDirectory(PathFlights);
                }
                // Dateinamen generieren
                string filename = DateTime.UtcNow.ToString("yyyy-MM-dd_HH-mm");

                // The file name is the UTC time to the minute, plus the name of a non-empty task,
                // as in "yyyy-MM-dd_HH-mm_Name.json". A second write in the same minute with the
                // same task replaces the file.
                if (flight.Taskplan != null && !flight.Taskplan.IsEmpty)
                    filename += "_" + flight.Taskplan.Name;

                filename += (".json");

                // Den vollständigen Pfad zusammenfügen
                string fullPath = Path.Combine(PathFlights, filename);

                // Datei schreiben
                File.WriteAllText(fullPath, FlightToJson());
                // Reached only when writing succeeded. If FlightToJson failed, its "" is written
                // as an empty file and the flight is still dropped.
                flight = null;
            }
            catch (Exception ex)
            {
                Log.AddError(ex);
            }
        }
        

        public static void Read()
        {
        }

        
        /// <summary>
        /// Der Flug wird als JSON-String zurückgegeben.
        /// </summary>
        /// <returns></returns>
        public static string FlightToJson()
        {
            try
            {
                var settings = new JsonSerializerSettings
                {
                    Formatting = Newtonsoft.Json.Formatting.None  // ohne Einrückung
                };

                return JsonConvert.SerializeObject(flight, settings);
            }
            catch (Exception ex)
            {
                Log.AddError(ex);
                return "";
            }
        }

        /// <summary>
        /// Der Text wird in ein Flight-Objekt gewandelt.
        /// </summary>
        /// <param name="data"></param>
        public static void JsonToFlight(string data)
        {
            try
            {
                // Replaces the current flight. On invalid JSON the exception is logged and the
                // previous flight stays.
                flight = JsonConvert.DeserializeObject<Flight>(data);
            }
            catch(Exception ex) 
            {
                Log.AddError(ex);
            }

        }
    }
}
