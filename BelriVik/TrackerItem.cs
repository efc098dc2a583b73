/*
 * Carries one live sample of a pilot's flight as a flat set of named values: who is flying, which
 * aircraft, position, speeds, wind, altitude, task progress and on-ground, slew and engine flags.
 * TrackerItems bundles a list of these samples with the group, task, weather and user they belong
 * to, so a whole batch travels as one object. Each property starts at empty or zero, and
 * TrackerItem.Clear brings most of them back there so one instance can be refilled.
 */
using System.Collections.Generic;

namespace BelriVik
{
    public class TrackerItem
    {
        public string CMD { get; set; } = "";
        public string SECRET { get; set; } = "";
        public string GN { get; set; } = "";
        public string ID { get; set; } = ""; // user id
        public string NAME { get; set; } = ""; // user name
        public string AC { get; set; } = ""; // aircraft registration number
        public string MODEL { get; set; } = ""; // aircraft title
        public double TH { get; set; } = 0; // true heading
        public double LON { get; set; } = 0; // longtitude
        public double LAT { get; set; } = 0; // latitude
        public double IAS { get; set; } = 0; // indicated airspeed
        public double TAS { get; set; } = 0; // true airspeed
        public double GS { get; set; } = 0; // groundspeed
        public double LV { get; set; } = 0; // landing velocity
        public double VS { get; set; } = 0; // vertial speed
        public double WD { get; set; } = 0; // wind from
        public double WV { get; set; } = 0; // wind velocity meter per second
        public double MSL { get; set; } = 0; // altitude msl
        public double AGL { get; set; } = 0; // altitude agl
        public double TSK_TIME { get; set; } = 0; // normalised task time in seconds
        public double TSK_AVG { get; set; } = 0; // task average speed
        public double TSK_AVG_PATH { get; set; } = 0; // task average speed along path
        public string TSK_NEXT { get; set; } = ""; // next waypoint
        public double TSK_DIS { get; set; } = 0; // distance/progress in task
        public double TSK_DIS_PATH { get; set; } = 0; // distance along task path
        public double TSK_DIS_ALL { get; set; } = 0; // task distance path
        public double TSK_DIS_WP { get; set; } = 0; // distance to next waypoint
        public int TSK_ONGROUND { get; set; } = 0; // aircraft on ground?
        public int TSK_SLEWT { get; set; } = 0; // true if in slew mode
        public int TSK_ENG { get; set; } = 0; // true if engine is running
        /// <summary>
        /// DIS covers one time slot, so summing DIS over consecutive items gives the distance flown
        /// across those slots in the unit its comment names.
        /// </summary>
        public double DIS { get; set; } = 0; // distance from last track item ( km per time slot )
        public string FLAPS { get; set; } = ""; // flaps position
        public double MC { get; set; } = 0; // mccready setting
        public double TW { get; set; } = 0; // total weight
        public string VER { get; set; } = ""; // taltanor viewer version
        public double ONLINE { get; set; } = 0; // online since what time ( min ago )

        public TrackerItem()
        {
            Clear();
        }

        /// <summary>
        /// Clear resets identity, aircraft registration, position, speeds, wind, altitude and most
        /// task values to empty or zero; the constructor calls it, so for those fields a new item
        /// and a cleared item hold the same values.
        /// </summary>
        public void Clear()
        {
            CMD = "";
            GN = "";
            NAME = "";
            ID = "";
            AC = "";
            TH = 0;
            LON = 0;
            LAT = 0;
            TAS = 0;
            IAS = 0;
            GS = 0;
            LV = 0;
            VS = 0;
            WD = 0;
            WV = 0;
            MSL = 0;
            AGL = 0;
            TSK_TIME = 0;
            TSK_NEXT = "";
            TSK_DIS = 0;
            TSK_DIS_WP = 0;
            TSK_AVG = 0;
            TSK_ONGROUND = 0;
            TSK_SLEWT = 0;
            TSK_ENG = 0;
            DIS = 0;
            FLAPS = "";
            MC = 0;
            TW = 0;
            ONLINE = 0;
            VER = "";
        }
    }

    public class TrackerItems
    {
        public string GN { get; set; } = ""; // group name for session / swarming purpose
        public string TASK { get; set; } = ""; // task name
        public string WEATHER { get; set; } = ""; // task weather name
        public string ID { get; set; } = ""; // user id
        public int CONFIG { get; set; } = 0; // taltanor viewer configuration number
        /// <summary>
        /// ITEMS starts as an empty list, so samples can be added at once; it is null only if a
        /// caller assigns null.
        /// </summary>
        public List<TrackerItem> ITEMS { get; set; } = new List<TrackerItem>();

        public TrackerItems() 
        {
        }
    }
}
