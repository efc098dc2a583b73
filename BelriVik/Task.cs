/*
 * Holds one task read from a flight-plan XML and scores a flight against it as positions arrive.
 * ParseFlightPlan fills Waypoints, picks the start and finish indexes, sets radii and sums the
 * planned and AAT distances. Update is then fed each aircraft position: it adds to the flown
 * track, then checks the start sector, the next turnpoint cylinder and the finish sector in that
 * order, advancing NextWPIndex and raising WaypointSuccess or WaypointMissed. NextWP, ThisWP and
 * LastWP read waypoints relative to NextWPIndex, and the distance, time and speed queries read the
 * state that Update leaves behind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace BelriVik
{
    public class Task : ICloneable
    {
        /// <summary>
        /// Given at parse time to every waypoint from start to finish whose radius is still zero or
        /// negative.
        /// </summary>
        public const int DefaultWaypointRadius = 2000; // meters
        public string Name { get; set; }
        public string GN { get; set; }
        public string DepartureID { get; set; }
        public string DepartureName { get; set; }
        public string DeparturePosition { get; set; }
        public string DestinationID { get; set; }
        public string DestinationName { get; set; }
        public List<Waypoint> Waypoints { get; private set; }
        /// <summary>
        /// Index of the waypoint being flown towards; it equals StartWPIndex until the start is
        /// crossed, then rises by one for each waypoint reached.
        /// </summary>
        public int NextWPIndex { get; set; } = 0;
        /// <summary>
        /// -1 means no start picked yet; ParseFlightPlan relies on this to tell the first '*'
        /// waypoint from a later one, so it must be -1 before a parse.
        /// </summary>
        public int StartWPIndex { get; set; } = -1;
        public int FinishWPIndex { get; set; } = -1;
        /// <summary>
        /// Set only from the AAT marker on the start waypoint.
        /// </summary>
        public int TimeMin { get; set; } = 0; // seconds
        /// <summary>
        /// Credited task distance along the legs, rewritten by distanceFlown on each Update while
        /// the task is running.
        /// </summary>
        public double DistanceAll { get; set; } = 0; // m
        /// <summary>
        /// Sum of the straight segments between successive positions while the task is running, so
        /// it follows the actual track.
        /// </summary>
        public double DistanceReal { get; set; } = 0; // m
        public double DistanceAATMin { get; set; } = 0; // m
        public double DistanceAATMax { get; set; } = 0; // m
        public double TimeFinished { get; set; } = 0; // s
        /// <summary>
        /// Planned length from start to finish; ParseFlightPlan adds to it without zeroing it
        /// first, so Clear must run before parsing a second plan.
        /// </summary>
        public double Distance { get; set; } = 0; // m
        public bool IsEmpty { get; set; } = true;
        public bool IsStarted { get; set; } = false;
        public bool IsFinished { get; set; } = false;
        public bool IsAATTask { get; set; } = false;
        public bool IsSlewt { get; set; } = false;
        public bool IsEngine { get; set; } = false;
        public bool IsOnGround { get; set; } = false;
        public string Version { get; set; } = "";
        /// <summary>
        /// Shared by the start, turnpoint and finish checks: for start and finish it means the
        /// previous update was inside the sector, for turnpoints it means a miss was already
        /// reported.
        /// </summary>
        private bool inSectorLastCheck { get; set; } = false;
        private Coordinate ac_Location { get; set; } = new Coordinate();
        private double ac_altitude { get; set; } = 0;
        public DateTime StartTime { get; set; }
        /// <summary>
        /// Guards against Update running again before the current call ends; every return path in
        /// Update clears it.
        /// </summary>
        private bool onUpdate = false;
        public event EventHandler WaypointMissed;
        public event EventHandler WaypointSuccess;


        public Task(string TaskData, string GroupName, string Version)
        {
            // The list must exist before ParseFlightPlan adds to it; empty or whitespace TaskData
            // leaves an empty task with no waypoints.
            Waypoints = new List<Waypoint>();

            ParseFlightPlan(TaskData);
            this.GN = GroupName;
            this.Version = Version;
        }

        /// <summary>
        /// Gives 0 before the start, the frozen TimeFinished after the finish, and otherwise
        /// wall-clock seconds since the start crossing.
        /// </summary>
        public double Time()
        {
            if (!IsStarted && !IsFinished)
            {
                return 0;
            }
            else if (IsFinished)
            {
                return TimeFinished;
            }
            else
            {
                return (DateTime.Now - StartTime).TotalSeconds;
            }
        }

        /// <summary>
        /// Resets the task to empty, with no start or finish picked, so a new plan can be parsed.
        /// The flags, index and flown distances are left to Reset.
        /// </summary>
        public void Clear()
        {
            Waypoints?.Clear();
            StartWPIndex = -1;
            FinishWPIndex = -1;
            Name = "";
            GN = "";
            IsAATTask = false;
            DepartureID = "";
            DepartureName = "";
            DeparturePosition = "";
            DestinationID = "";

            Distance = 0;
            DistanceAATMax = 0;
            DistanceAATMin = 0;
            // Reset runs last so that NextWPIndex is copied from the -1 just set.
            Reset();
        }

        /// <summary>
        /// Returns to the pre-start state for the same plan: NextWPIndex goes back to the start
        /// waypoint and every LocationReal is copied back from Location, undoing points moved
        /// during an AAT flight; LocationMin, LocationMax and the planned distances are kept.
        /// </summary>
        public void Reset()
        {
            Console.WriteLine("Reseting task");
            IsStarted = false;
            IsFinished = false;
            NextWPIndex = StartWPIndex;
            IsSlewt = false;
            IsEngine = false;
            IsOnGround = false;
            inSectorLastCheck = false;
            DistanceReal = 0;
            DistanceAll = 0;

            foreach (var Waypoint in Waypoints)
            {
                Waypoint.IsDone = false;
                Waypoint.LocationReal.Latitude = Waypoint.Location.Latitude;
                Waypoint.LocationReal.Longitude = Waypoint.Location.Longitude;
            }
        }

        public void ParseFlightPlan(string plnContent)
        {
            if (string.IsNullOrWhiteSpace(plnContent))
            {
                return;
            }

            // XDocument.Parse throws on malformed XML, and nothing here catches it.
            XDocument xmlDoc = XDocument.Parse(plnContent);

            // Missing elements yield an empty string rather than null.
            Name = xmlDoc.Descendants("Title").FirstOrDefault()?.Value ?? "";
            DepartureID = xmlDoc.Descendants("DepartureID").FirstOrDefault()?.Value ?? "";
            DepartureName = xmlDoc.Descendants("DepartureName").FirstOrDefault()?.Value ?? "";
            DeparturePosition = xmlDoc.Descendants("DeparturePosition").FirstOrDefault()?.Value ?? "";
            DestinationID = xmlDoc.Descendants("DestinationID").FirstOrDefault()?.Value ?? "";
            DestinationName = xmlDoc.Descendants("DestinationName").FirstOrDefault()?.Value ?? "";

            foreach (var waypointElement in xmlDoc.Descendants("ATCWaypoint"))
            {
                var waypoint = new Waypoint();
                var id = waypointElement.Attribute("id").Value ?? "";

                waypoint.Type = waypointElement.Element("ATCWaypointType")?.Value ?? "";
                waypoint.Runway = waypointElement.Element("RunwayNumberFP")?.Value ?? "";

                // The first two comma fields go through ConvertDMSToDecimal, and all four
                // locations start equal; updateAatDistance later moves LocationMin and
                // LocationMax.
                var coords = waypointElement.Element("WorldPosition")?.Value.Split(',');
                if (coords != null && coords.Length > 1)
                {
                    waypoint.Location.Latitude = Nav.ConvertDMSToDecimal(coords[0]);
                    waypoint.Location.Longitude = Nav.ConvertDMSToDecimal(coords[1]);
                    waypoint.LocationReal.Latitude = Nav.ConvertDMSToDecimal(coords[0]);
                    waypoint.LocationReal.Longitude = Nav.ConvertDMSToDecimal(coords[1]);
                    waypoint.LocationMin.Latitude = Nav.ConvertDMSToDecimal(coords[0]);
                    waypoint.LocationMin.Longitude = Nav.ConvertDMSToDecimal(coords[1]);
                    waypoint.LocationMax.Latitude = Nav.ConvertDMSToDecimal(coords[0]);
                    waypoint.LocationMax.Longitude = Nav.ConvertDMSToDecimal(coords[1]);
                    // The third field, with '+' removed, is converted from feet to meters; an
                    // elevation given in the id after '+' overwrites it below.
                    waypoint.Elevation = (coords.Length > 2) ? Nav.ftToM(Nav.GetFirstDigits(coords[2].Replace("+", ""))) : 0;
                }

                waypoint.ICAO = waypointElement.Element("ICAO")?.Element("ICAOIdent")?.Value ?? "";

                if (id.StartsWith("*"))
                {
                    // The first '*' waypoint becomes the start and the next one the finish.
                    if (StartWPIndex < 0)
                    {
                        waypoint.IsStart = true;
                        // Waypoints.Count is the index this waypoint gets when it is added below.
                        StartWPIndex = Waypoints.Count;
                        NextWPIndex = Waypoints.Count;
                    }
                    else
                    {
                        waypoint.IsFinish = true;
                        FinishWPIndex = Waypoints.Count;
                    }
                }

                // The name is the text before the first '+'; the part after it holds the elevation
                // and the optional altitude, radius and AAT settings.
                var splittedParts = id.Split('+');

                waypoint.Name = splittedParts[0].Replace("*", "");
                var attributesPart = "";

                Log.AddDebug(waypoint.Name);

                if (splittedParts.Length > 1)
                {
                    attributesPart = splittedParts[1];
                    waypoint.Elevation = Nav.ftToM(Nav.GetFirstDigits(splittedParts[1]));
                    Log.AddDebug("elev " + waypoint.Elevation);
                }

                // Each setting splits the whole attributes part and reads the text after its
                // separator. For id "WP+1500|3000/1000x4000": elevation comes from
                // "1500|3000/1000x4000", MaxAlt from "3000/1000x4000", MinAlt from "1000x4000",
                // and Radius from "4000" halved.
                var attributes = attributesPart.Split('|');
                if (attributes.Length > 1)
                {
                    waypoint.MaxAlt = Nav.ftToM(Nav.GetFirstDigits(attributes[1]));
                    Log.AddDebug("max " + waypoint.MaxAlt);
                }

                attributes = attributesPart.Split('/');
                if (attributes.Length > 1)
                {
                    waypoint.MinAlt = Nav.ftToM(Nav.GetFirstDigits(attributes[1]));
                    Log.AddDebug("min " + waypoint.MinAlt);
                }

                // Lower-casing lets both 'x' and 'X' mark the radius.
                attributes = attributesPart.ToLower().Split('x');
                if (attributes.Length > 1)
                {
                    waypoint.Radius = Nav.GetFirstDigits(attributes[1]) / 2;
                    Log.AddDebug("radius " + waypoint.Radius);
                }

                attributes = attributesPart.Split(';');
                if (attributes.Length > 1)
                {
                    // Any "AAT" marker makes the whole task an AAT; on the start waypoint the rest
                    // of the text gives TimeMin, on any other it marks that waypoint as an AAT
                    // turnpoint.
                    if (attributes[1].ToUpper().Contains("AAT"))
                    {
                        IsAATTask = true;
                        if (waypoint.IsStart)
                        {
                            TimeMin = Nav.GetSecondsFromTime(attributes[1].ToUpper().Replace("AAT", ""));
                        }
                        else
                        {
                            waypoint.IsAATWP = true;
                        }
                    }
                }

                if (Waypoints.Count > 0)
                {
                    // DistanceTo and BearingTo describe the leg from the previous kept waypoint
                    // into this one; the first waypoint keeps the defaults.
                    waypoint.DistanceTo = Nav.GetDistanceM(Waypoints[Waypoints.Count - 1].Location, waypoint.Location);
                    Log.AddDebug("wp distance " + waypoint.DistanceTo);

                    waypoint.BearingTo = Nav.GetBearingDeg(Waypoints[Waypoints.Count - 1].Location, waypoint.Location);
                    Log.AddDebug("wp bearing from " + Waypoints[Waypoints.Count - 1].Name + " to " + waypoint.Name + ": " + waypoint.BearingTo);
                }

                // Waypoints named with "TIME" are dropped after their leg was computed, so the
                // next leg is measured from the last kept waypoint instead.
                if (!waypoint.Name.StartsWith("TIME"))
                {
                    Waypoints.Add(waypoint);
                }
                else
                {
                    Log.AddDebug("Ignore MSFS waypoints");
                }
            }

            // Without '*' marks the start defaults to index 1, skipping the departure, when there
            // are more than two waypoints, else index 0.
            if (StartWPIndex < 0)
            {
                if (Waypoints.Count > 2)
                {
                    StartWPIndex = 1;
                }
                else
                {
                    StartWPIndex = 0;
                }
                Waypoints[StartWPIndex].IsStart = true;
            }

            // For five waypoints [dep, A, B, C, dest] the default finish is 5 - 2 = 3, so the task
            // runs A to C; with three or fewer the last waypoint finishes.
            if (FinishWPIndex < 0)
            {
                if (Waypoints.Count > 3)
                {
                    FinishWPIndex = Waypoints.Count() - 2;
                }
                else
                {
                    FinishWPIndex = Waypoints.Count() - 1;
                }
                Waypoints[FinishWPIndex].IsFinish = true;
            }

            // Only waypoints between start and finish get the default radius.
            for (var i = StartWPIndex; i <= FinishWPIndex; i++)
            {
                if (Waypoints[i].Radius <= 0)
                {
                    Waypoints[i].Radius = DefaultWaypointRadius;
                }
            }

            // AAT min/max points must be placed before the sums below read them.
            updateAatDistance();
            DistanceAATMin = 0;
            DistanceAATMax = 0;


            // Summing DistanceTo from start+1 covers the legs that end inside the task: with start
            // 1 and finish 3 this adds the legs 1→2 and 2→3. The AAT bounds use
            // LocationMin/LocationMax only at AAT turnpoints.
            for (var i = StartWPIndex + 1; i <= FinishWPIndex; i++)
            {
                Distance = Distance + Waypoints[i].DistanceTo;
                if (IsAATTask)
                {
                    var lastMinLocation = Waypoints[i - 1].Location;
                    var lastMaxLocation = Waypoints[i - 1].Location;
                    var nextMinLocation = Waypoints[i].Location;
                    var nextMaxLocation = Waypoints[i].Location;
                    if (Waypoints[i - 1].IsAATWP)
                    {
                        lastMinLocation = Waypoints[i - 1].LocationMin;
                        lastMaxLocation = Waypoints[i - 1].LocationMax;
                    }
                    if (Waypoints[i].IsAATWP)
                    {
                        nextMinLocation = Waypoints[i].LocationMin;
                        nextMaxLocation = Waypoints[i].LocationMax;
                    }
                    DistanceAATMin += Nav.GetDistanceM(lastMinLocation, nextMinLocation);
                    DistanceAATMax += Nav.GetDistanceM(lastMaxLocation, nextMaxLocation);
                }
            }

            // A waypoint just before the start or just after the finish with latitude exactly 0
            // takes the start's or finish's position, so distances to it stay small.
            if (StartWPIndex > 0)
            {
                if (Waypoints[StartWPIndex - 1].Location.Latitude == 0)
                {
                    Waypoints[StartWPIndex - 1].Location.Latitude = Waypoints[StartWPIndex].Location.Latitude;
                    Waypoints[StartWPIndex - 1].Location.Longitude = Waypoints[StartWPIndex].Location.Longitude;
                    Waypoints[StartWPIndex - 1].LocationReal.Longitude = Waypoints[StartWPIndex].Location.Longitude;
                    Waypoints[StartWPIndex - 1].LocationReal.Latitude = Waypoints[StartWPIndex].Location.Latitude;
                }
            }
            if (Waypoints.Count() > FinishWPIndex + 1)
            {
                if (Waypoints[FinishWPIndex + 1].Location.Latitude == 0)
                {
                    Waypoints[FinishWPIndex + 1].Location.Latitude = Waypoints[FinishWPIndex].Location.Latitude;
                    Waypoints[FinishWPIndex + 1].Location.Longitude = Waypoints[FinishWPIndex].Location.Longitude;
                    Waypoints[FinishWPIndex + 1].LocationReal.Longitude = Waypoints[FinishWPIndex].Location.Longitude;
                    Waypoints[FinishWPIndex + 1].LocationReal.Latitude = Waypoints[FinishWPIndex].Location.Latitude;
                }
            }

            // A task needs at least two waypoints to be flown.
            IsEmpty = Waypoints.Count < 2;
        }


        public double DistanceAircraftToNextWP()
        {
            if (IsFinished)
            {
                return 0;
            }
            // ac_Location holds the position from the last Update.
            return Nav.GetDistanceM(ac_Location, NextWP().Location);
        }

        public double DistanceAircraftToLastWP()
        {
            if (IsFinished || !IsStarted)
            {
                return 0;
            }
            // Measured to the LocationReal of the waypoint just passed, which may have been moved
            // during an AAT.
            return Nav.GetDistanceM(ac_Location, ThisWP().LocationReal);
        }
        public double BearingAircraftToNextWP()
        {
            return Nav.GetBearingDeg(ac_Location, NextWP().Location);
        }

        public Waypoint NextWP()
        {
            return NextWP(0);
        }
        /// <summary>
        /// Only NextWPIndex is range-checked; the fallback is a new Waypoint outside the list, so
        /// edits made to it do not reach the task.
        /// </summary>
        public Waypoint NextWP(int add)
        {
            if (NextWPIndex < Waypoints.Count && NextWPIndex >= 0)
            {
                return Waypoints[NextWPIndex + add];
            }
            Log.AddError("NextWaypoint() failure");
            return new Waypoint();
        }
        public Waypoint ThisWP()
        {
            // Index 0 has no waypoint before it, so the check needs NextWPIndex above 0.
            if (NextWPIndex < Waypoints.Count && NextWPIndex > 0)
            {
                return Waypoints[NextWPIndex - 1];
            }
            Log.AddError("ThisWaypoint() failure");
            return new Waypoint();
        }
        public Waypoint LastWP()
        {
            // Needs two waypoints behind NextWPIndex.
            if (NextWPIndex < Waypoints.Count && NextWPIndex > 1)
            {
                return Waypoints[NextWPIndex - 2];
            }
            Log.AddError("LastWaypoint() failure");
            return new Waypoint();
        }
        /// <summary>
        /// Before the start this is the full planned Distance; while flying it is the distance to
        /// the next waypoint plus the planned legs after it. With NextWPIndex 2 and finish 3 that
        /// is the distance to waypoint 2 plus Waypoints[3].DistanceTo.
        /// </summary>
        public double DistanceAircraftToFinish()
        {
            if (!IsStarted)
            {
                return Distance;
            }
            else if (IsFinished)
            {
                return 0;
            }
            double distance = DistanceAircraftToNextWP();
            if ((NextWPIndex + 1) > Waypoints.Count)
            {
                return distance;
            }
            for (var i = NextWPIndex + 1; i <= FinishWPIndex; i++)
            {
                distance = distance + Waypoints[i].DistanceTo;
            }
            return distance;
        }
        /// <summary>
        /// Credited distance in meters over elapsed seconds.
        /// </summary>
        public double AverageSpeed()
        {
            if (!IsStarted || Time() <= 0)
            {
                return 0;
            }
            return DistanceAll / Time();
        }
        /// <summary>
        /// Adds the finished legs, measured between LocationReal points from the start up to the
        /// waypoint just passed, to the part of the current leg already covered (leg length minus
        /// distance still to go). With start 1 and NextWPIndex 3 it adds leg 1→2 and the covered
        /// part of leg 2→3. The result is also stored in DistanceAll.
        /// </summary>
        private double distanceFlown()
        {
            if (!IsStarted) { return 0; }
            if (IsFinished) { return DistanceAll; }
            double distance = 0;
            if (IsAATTask) 
            {
                distance = Nav.GetDistanceM(ThisWP().LocationReal, NextWP().LocationReal) - DistanceAircraftToNextWP();
            }
            else
            {
                distance = (NextWP().DistanceTo) - DistanceAircraftToNextWP();
            }
            for (var i = StartWPIndex; i <= NextWPIndex - 2; i++)
            {
                distance = distance + Nav.GetDistanceM(Waypoints[i].LocationReal, Waypoints[i + 1].LocationReal);
            }
            DistanceAll = distance;
            return distance;
        }

        /// <summary>
        /// Uses the accumulated track length instead of the credited leg distance.
        /// </summary>
        public double AverageSpeedReal()
        {
            if (!IsStarted || Time() <= 0)
            {
                return 0;
            }
            return DistanceReal / Time();
        }

        public void Update(double Latitude, double Longitude, double Altitude)
        {
            if (onUpdate)
            {
                return;
            }
            onUpdate = true;

            if (IsStarted && !IsFinished)
            {
                // Uses the previous stored position, so this must run before ac_Location is
                // overwritten below.
                DistanceReal = DistanceReal + Nav.GetDistanceM(ac_Location.Latitude, ac_Location.Longitude, Latitude, Longitude);
                if (IsAATTask)
                {
                    Log.AddDebug("Last Waypoint: " + ThisWP().Name);
                    Log.AddDebug("Next Waypoint: " + NextWP().Name);
                    Log.AddDebug("Distance to Last Waypoint: " + Nav.GetDistanceM(Latitude, Longitude, ThisWP().Location.Latitude, ThisWP().Location.Longitude));
                    // The flag is true only for an AAT turnpoint whose centre is within its radius
                    // of the aircraft.
                    ThisWP().IsInAATRadius = ThisWP().IsAATWP && Nav.GetDistanceM(Latitude, Longitude, ThisWP().Location.Latitude, ThisWP().Location.Longitude) <= ThisWP().Radius;
                    if (ThisWP().IsInAATRadius)
                    {
                        Log.AddDebug("In AAT: " + ThisWP().Name);
                        // The turnpoint's credited point moves to the aircraft when that makes the
                        // route last→here→next longer. If last→real→next is 40 km + 30 km = 70 km
                        // and last→aircraft→next is 42 km + 31 km = 73 km, the point moves.
                        var distanceLegs = Nav.GetDistanceM(ThisWP().LocationReal, LastWP().LocationReal) + Nav.GetDistanceM(NextWP().LocationReal, ThisWP().LocationReal);
                        Log.AddDebug("distance legs Last: " + distanceLegs);
                        var distanceLegsAc = Nav.GetDistanceM(Latitude, Longitude, LastWP().LocationReal.Latitude, LastWP().LocationReal.Longitude) + Nav.GetDistanceM(Latitude, Longitude, NextWP().LocationReal.Latitude, NextWP().LocationReal.Longitude);
                        Log.AddDebug("distance legs AC: " + distanceLegsAc);
                        if (distanceLegsAc > distanceLegs)
                        {
                            ThisWP().LocationReal.Latitude = Latitude;
                            ThisWP().LocationReal.Longitude = Longitude;
                        }
                    }
                }
                // Called for its side effect of rewriting DistanceAll.
                distanceFlown();
            }

            // The new position is stored before the checks because they all read ac_Location and
            // ac_altitude.
            ac_altitude = Altitude;
            ac_Location.Latitude = Latitude;
            ac_Location.Longitude = Longitude;

            if (IsFinished)
            {
                onUpdate = false;
                return;
            }

            if (!IsStarted)
            {
                if (checkForStart())
                {
                    IsStarted = true;
                    StartTime = DateTime.Now;
                    // After the start the next target is the first turnpoint, and the sector flag
                    // is cleared so the turnpoint check begins fresh.
                    NextWPIndex++;
                    inSectorLastCheck = false;

                    Log.AddDebug("Start " + ac_altitude);
                }
                else
                {
                    onUpdate = false;
                    return;
                }
            }

            // The turnpoint and finish checks run in the same call as a successful start, so one
            // position can satisfy several steps.
            if (checkForWP())
            {
                Log.AddDebug(NextWP().Name + " done at " + ac_altitude);
                NextWPIndex++;
            }

            if (checkForFinish())
            {
                Log.AddDebug("Finish done at " + ac_altitude);
                TimeFinished = Time();
                IsFinished = true;
                // The label replaces the finish waypoint's name for display.
                NextWP().Name = "Finished";
            }

            onUpdate = false;
        }

        /// <summary>
        /// A start counts only on the update where the aircraft leaves the sector after being
        /// inside it, and then only if it is within the start radius and any min/max altitude.
        /// </summary>
        private bool checkForStart()
        {
            // The sector is set by the first leg's course, read from the next waypoint's
            // BearingTo, against the bearing from the aircraft to the start point.
            var inSector = Nav.InSector(NextWP(1).BearingTo, BearingAircraftToNextWP(), 180);
            if (inSector)
            {
                inSectorLastCheck = true;
            }

            if (!inSector && !inSectorLastCheck)
            {
                return false;
            }
            else if (!inSector && inSectorLastCheck)
            {
                // The flag is cleared before the radius and altitude checks, so after a failed
                // start the aircraft must enter the sector again.
                inSectorLastCheck = false;
                Log.AddDebug("In sector after start");
                if (Nav.GetDistanceM(ac_Location, NextWP().Location) > NextWP().Radius)
                {
                    Log.AddDebug("In sector, not in radius");
                    return false;
                }
                else if (NextWP().MinAlt > 0 && ac_altitude < NextWP().MinAlt)
                {
                    Log.AddDebug("Start too low");
                    // The name is overwritten with the altitude margin for display; the events
                    // carry a null sender and empty args.
                    NextWP().Name = "Start too low " + Math.Round(NextWP().MinAlt - ac_altitude, 1);
                    WaypointMissed?.Invoke(null, EventArgs.Empty);
                    return false;
                }
                else if (NextWP().MaxAlt > 0 && ac_altitude > NextWP().MaxAlt)
                {
                    Log.AddDebug("Start too high");
                    NextWP().Name = "Start too high " + Math.Round(ac_altitude - NextWP().MaxAlt, 1);
                    WaypointMissed?.Invoke(null, EventArgs.Empty);
                    return false;
                }
                else
                {
                    NextWP().IsDone = true;
                    WaypointSuccess?.Invoke(null, EventArgs.Empty);
                    return true;
                }
            }
            return false;
        }

        private bool checkForWP()
        {
            // The finish is handled only by checkForFinish.
            if (NextWP().IsFinish)
            {
                return false;
            }
            else if (DistanceAircraftToNextWP() > NextWP().Radius)
            {
                // Leaving the cylinder clears the flag so a later miss is reported again.
                inSectorLastCheck = false;
                return false;
            }
            else if (NextWP().MinAlt > 0 && ac_altitude < NextWP().MinAlt)
            {
                Log.AddDebug("wp too low");
                NextWP().Name = "WP too low " + Math.Round(NextWP().MinAlt - ac_altitude, 1);
                // The miss event fires once per stay inside the cylinder, because the flag is set
                // after the first report.
                if (!inSectorLastCheck)
                {
                    WaypointMissed?.Invoke(null, EventArgs.Empty);
                }
                inSectorLastCheck = true;
                return false;
            }
            else if (NextWP().MaxAlt > 0 && ac_altitude > NextWP().MaxAlt)
            {
                Log.AddDebug("wp too high");
                NextWP().Name = "WP too high " + Math.Round(ac_altitude - NextWP().MaxAlt, 1);
                if (!inSectorLastCheck)
                {
                    WaypointMissed?.Invoke(null, EventArgs.Empty);
                }
                inSectorLastCheck = true;
                return false;
            }
            else
            {
                // Reaching the cylinder within the altitude limits completes the turnpoint; for an
                // AAT turnpoint the credited point starts where it was reached, and Update may
                // move it further.
                WaypointSuccess?.Invoke(null, EventArgs.Empty);
                NextWP().IsDone = true;
                if (NextWP().IsAATWP)
                {
                    NextWP().LocationReal.Latitude = ac_Location.Latitude;
                    NextWP().LocationReal.Longitude = ac_Location.Longitude;
                }
                return true;
            }
        }
        /// <summary>
        /// Works like checkForStart, but only once the finish is the next waypoint.
        /// </summary>
        private bool checkForFinish()
        {
            if (!NextWP().IsFinish)
            {
                return false;
            }
            // Unlike the start, the sector uses the finish waypoint's own BearingTo, which is the
            // course of the last leg.
            var inSector = Nav.InSector(NextWP().BearingTo, BearingAircraftToNextWP(), 180);
            if (inSector)
            {
                inSectorLastCheck = true;
            }

            if (!inSector && !inSectorLastCheck)
            {
                return false;
            }
            else if (!inSector && inSectorLastCheck)
            {
                inSectorLastCheck = false;
                if (Nav.GetDistanceM(ac_Location, NextWP().Location) > NextWP().Radius)
                {
                    return false;
                }
                else if (NextWP().MinAlt > 0 && ac_altitude < NextWP().MinAlt)
                {
                    Log.AddDebug("Finish too low");
                    NextWP().Name = "Finish too low " + Math.Round(NextWP().MinAlt - ac_altitude, 1);
                    WaypointMissed?.Invoke(null, EventArgs.Empty);
                    return false;
                }
                else if (NextWP().MaxAlt > 0 && ac_altitude > NextWP().MaxAlt)
                {
                    Log.AddDebug("Finish too high");
                    NextWP().Name = "Finish too high " + Math.Round(ac_altitude - NextWP().MaxAlt, 1);
                    WaypointMissed?.Invoke(null, EventArgs.Empty);
                    return false;
                }
                else
                {
                    NextWP().IsDone = true;
                    WaypointSuccess?.Invoke(null, EventArgs.Empty);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Newtonsoft serializes public members only by default, so the private tracking state is
        /// left out; on failure the error is logged and an empty string returned.
        /// </summary>
        public string ToJson()
        {
            try
            {
                return Newtonsoft.Json.JsonConvert.SerializeObject(this,
                    new Newtonsoft.Json.JsonSerializerSettings()
                    {
                        Formatting = Newtonsoft.Json.Formatting.None,
                    });
            }
            catch (Exception ex)
            {
                Log.AddError(ex);
                return "";
            }
        }

        private double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }

        /// <summary>
        /// Places each AAT turnpoint's LocationMin and LocationMax; the start and finish are never
        /// moved because the loop skips them.
        /// </summary>
        private void updateAatDistance()
        {
            if (!IsAATTask || Waypoints.Count < 3) { return; }
            // Each point depends on its neighbours' min/max points, which move in the same pass,
            // so five passes let them settle.
            var count = 5;
            for (int x = 0; x < count; x++)
            {
                for (int i = StartWPIndex + 1; i < FinishWPIndex; i++)
                {
                    var waypoint = Waypoints[i];
                    if (waypoint.IsAATWP)
                    {
                        // Calc new min point (inner sector)
                        var lastLocation = Waypoints[i - 1].LocationMin;
                        var nextLocation = Waypoints[i + 1].LocationMin;
                        var angleLast = Nav.GetBearingDeg(lastLocation, waypoint.Location);
                        var angleNext = Nav.GetBearingDeg(waypoint.Location, nextLocation);
                        var bearingDeg = (Nav.GetBisector(angleLast, angleNext) + 180.0) % 360.0;  // 270° => 90°
                        // The min point lies at the centre's distance to the line between the
                        // neighbouring min points, capped at the radius, so it sits at most on the
                        // cylinder edge.
                        double newMinDistance = Nav.GetDistanceToLine_m(
                            waypoint.Location,
                            new Line
                            {
                                A = lastLocation,
                                B = nextLocation
                            }
                        );
                        newMinDistance = Math.Min(newMinDistance, waypoint.Radius);
                        waypoint.LocationMin = Nav.GetPointAtBearing(waypoint.Location.Latitude, waypoint.Location.Longitude, newMinDistance, bearingDeg);

                        // Calc new max point (outer sector)
                        lastLocation = Waypoints[i - 1].LocationMax;
                        nextLocation = Waypoints[i + 1].LocationMax;
                        angleLast = Nav.GetBearingDeg(lastLocation, waypoint.Location);
                        angleNext = Nav.GetBearingDeg(waypoint.Location, nextLocation);
                        // The max point goes on the bisector at the full radius, on the side away
                        // from the min point.
                        bearingDeg = Nav.GetBisector(angleLast, angleNext);

                        waypoint.LocationMax = Nav.GetPointAtBearing(waypoint.Location.Latitude, waypoint.Location.Longitude, waypoint.Radius, bearingDeg);
                    }
                }
            }
        }

        Waypoint CalculatePointAtBearing(Waypoint wp, double distance, double bearing)
        {
            double latRad = ToRadians(wp.Location.Latitude);
            double lonRad = ToRadians(wp.Location.Longitude);
            // Converts meters to an angle using an Earth radius of 6371000 m.
            double distanceRad = distance / 6371000.0;
            // The bearing is used as given, so it must already be in radians; the result
            // coordinates are left in radians too.
            double bearingRad = bearing;

            double resultLatRad = Math.Asin(Math.Sin(latRad) * Math.Cos(distanceRad) +
                                            Math.Cos(latRad) * Math.Sin(distanceRad) * Math.Cos(bearingRad));

            double resultLonRad = lonRad + Math.Atan2(Math.Sin(bearingRad) * Math.Sin(distanceRad) * Math.Cos(latRad),
                                                       Math.Cos(distanceRad) - Math.Sin(latRad) * Math.Sin(resultLatRad));

            Waypoint resultWp = new Waypoint();
            resultWp.Location.Latitude = resultLatRad;
            resultWp.Location.Longitude = resultLonRad;

            return resultWp;
        }

        /// <summary>
        /// MemberwiseClone is a shallow copy: the clone shares the Waypoints list, its Waypoint
        /// objects and ac_Location with the original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
