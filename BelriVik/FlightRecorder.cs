/*
 * Defines the airport, runway and frequency data the simulator returns and the objects built from
 * it, plus the model of a recorded flight. RunwayStruct and FrequencyStruct mirror raw SimConnect
 * records; Airport.RwyAdd and FrequencyAdd turn each record into a Runway or Frequency and append
 * it to the airport's lists, so an Airport is filled one record at a time. Flight holds the pilot,
 * aircraft, task plan, timing and a Track of TrackPoint samples, each with position, time, an
 * optional event and the speed, wind and task values of that moment.
 */
using System;
using System.Collections.Generic;
using Microsoft.FlightSimulator.SimConnect;
using System.Runtime.InteropServices;
using WebSocketSharp;
using System.Net.NetworkInformation;
using WebSocketSharp.Server;
using System.Threading.Tasks;

namespace BelriVik
{
    /// <summary>
    /// Sequential layout with Pack = 1 lets SimConnect copy its packed record straight into these
    /// fields in declaration order, so their order and types must stay as they are.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RunwayStruct
    {
        public int PrimaryNumber;
        public double Latitude;
        public double Longitude;
        public double Altitude;
        public float Heading;
        public float Length;
        public float Width;
        public int Surface;   // See the Surfaces enum
        public int Designator;// See the Designators Enum
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FrequencyStruct
    {
        public int Type;
        public int Freq;
        /// <summary>
        /// The name is a fixed 64-character inline buffer, which keeps the struct a constant size.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string Name;
    }

    public class Airport
    {
        public void RwyAdd(RunwayStruct rwy)
        {
            // The raw designator number is cast to Designators and its name becomes the suffix,
            // e.g. 1 gives "L" and primary 9 gives "09L".
            string letter = ((Designators)rwy.Designator).ToString();

            Runway rwyAdd = new Runway();
            rwyAdd.PrimaryNumber = rwy.PrimaryNumber;
            rwyAdd.PrimaryText = (rwy.Designator > 0) ? rwy.PrimaryNumber.ToString("00") + letter : rwy.PrimaryNumber.ToString("00");
            // The opposite end is the primary plus 18, brought back down by 18 when that passes
            // 36: 09 gives 27, 27 gives 45 > 36 so 09, and 18 gives 36.
            rwyAdd.SecondaryNumber = ((rwy.PrimaryNumber + 18) > 36) ? rwy.PrimaryNumber - 18 : rwy.PrimaryNumber + 18;
            // Left and right swap at the opposite end, so 09L pairs with 27R; C and the other
            // designator names are kept unchanged.
            if (letter == "L") letter = "R";
            else if (letter == "R") letter = "L";
            rwyAdd.SecondaryText = (rwy.Designator > 0) ? rwyAdd.SecondaryNumber.ToString("00") + letter : rwyAdd.SecondaryNumber.ToString("00");
            rwyAdd.Latitude = rwy.Latitude;
            rwyAdd.Longitude = rwy.Longitude;
            rwyAdd.Heading = rwy.Heading;
            rwyAdd.Length = rwy.Length;
            rwyAdd.Width = rwy.Width;
            rwyAdd.SurfaceId = rwy.Surface;
            // A surface number with no name in Surfaces, such as 25, comes out as its digits,
            // "25".
            rwyAdd.Surface = ((Surfaces)rwy.Surface).ToString() ?? "";
            rwyAdd.Designator = rwy.Designator;
            Runways.Add(rwyAdd); 
        }

        public void FrequencyAdd(FrequencyStruct frequency)
        {
            Frequency freq = new Frequency();
            freq.Type = frequency.Type;
            freq.Freq = frequency.Freq;
            freq.Name = frequency.Name;
            Frequencies.Add(freq);
        }

        public string ICAO { get; set; } = "";
        public string Name { get; set; } = "";
        public string Region { get; set; } = "";
        public double Latitude { get; set; } = 0;
        public double Longitude { get; set; } = 0;
        public double Elevation { get; set;  } = 0;
        public int IsTower = 0;
        public int IsATIS = 0;
        public int IsGround = 0;
        public List<Frequency> Frequencies { get; set; } = new List<Frequency>();
        /// <summary>
        /// RunwaysCount is set separately; RwyAdd only grows the Runways list.
        /// </summary>
        public int RunwaysCount { get; set; } = 0;
        public List<Runway> Runways { get; set; } = new List<Runway>();
    }

    public class Frequency
    {
        public int Type { get; set; } = 0;
        public int Freq { get; set; } = 0;
        public string Name { get; set; } = "";
    }

    public class Runway
    {
        public int PrimaryNumber { get; set; } = 0;
        public int SecondaryNumber { get; set; } = 0;
        public string PrimaryText { get; set; } = "";
        public string SecondaryText { get; set; } = "";
        public double Latitude { get; set; } = 0;
        public double Longitude { get; set; } = 0;
        public double Heading { get; set; } = 0;
        public double Length { get; set; } = 0;
        public double Width { get; set; } = 0;
        public int SurfaceId { get; set; } = 0;
        public string Surface { get; set; } = "";
        public int Designator { get; set; } = 0;
    }

    public class Flight
    {
        public string Filename { get; set; }
        public string AC { get; set; }
        public string MODEL { get; set; }
        public string ID { get; set; }
        public string NAME { get; set; }
        public string GN { get; set; }
        public Task Taskplan { get; set; }
        public string Weather { get; set; }
        public DateTime StartTimeRecording { get; set; }
        public DateTime EndTimeRecording { get; set; }
        public DateTime Departure { get; set; }
        public DateTime Arrival { get; set; }
        public DateTime TaskStart { get; set; }
        public DateTime TaskFinish { get; set; }
        public int SimTimeDiff { get; set; }
        public string Guid { get; set; } = "";
        public double LV { get; set; } = 0;

        public List<TrackPoint> Track { get; set; }

        public Flight()
        {
            // Clear replaces Track with a new empty list rather than emptying the old one, so a
            // list a caller still holds keeps its points; the constructor calls it, so Track is
            // never null at first.
            Clear();
        }

        public void Clear()
        {
            Track = new List<TrackPoint>();
        }
    }

    public class TrackPoint
    {
        public Coordinate Location { get; set; }
        public DateTime Time { get; set; }
        public TrackEvent Event { get; set; }

        // simulation data
        public double TH { get; set; } = 0;
        public double IAS { get; set; } = 0;
        public double TAS { get; set; } = 0;
        public double GS { get; set; } = 0;
        public double VS { get; set; } = 0;
        public double WD { get; set; } = 0;
        public double WV { get; set; } = 0;
        public double AGL { get; set; } = 0;
        public double TSK_TIME { get; set; } = 0;
        public double TSK_AVG { get; set; } = 0;
        public double TSK_AVG_PATH { get; set; } = 0;
        public string TSK_NEXT { get; set; } = "";
        public double TSK_DIS { get; set; } = 0;
        public double TSK_DIS_PATH { get; set; } = 0;
        public double TSK_DIS_ALL { get; set; } = 0;
        public double TSK_DIS_WP { get; set; } = 0;  
        public String FLAPS { get; set; } = "";
        public double MC { get; set; } = 0;
        public double TW { get; set; } = 0;

        public TrackPoint()
        {
            Location = new Coordinate();
            // Time defaults to the UTC moment of construction, so a point built without setting
            // Time is stamped when it is made.
            Time = DateTime.UtcNow;
        }
    }
}
