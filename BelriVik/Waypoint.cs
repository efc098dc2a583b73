/*
 * Describes one task waypoint: name, type, airport and runway, elevation, a main coordinate with
 * min, max and real variants, a radius with altitude limits, start, finish and done flags, and
 * live distance and bearing fields for the aircraft.
 */
using System;

namespace BelriVik
{
    public class Waypoint
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public string ICAO { get; set; }
        public string Runway { get; set; }
        public double Elevation { get; set; }
        /// <summary>
        /// The four coordinates start as fresh objects, so reading them never meets null unless a
        /// caller assigns null.
        /// </summary>
        public Coordinate Location { get; set; } = new Coordinate();
        public Coordinate LocationMin { get; set; } = new Coordinate();
        public Coordinate LocationMax { get; set; } = new Coordinate();

        public Coordinate LocationReal { get; set;} = new Coordinate();
        public double Radius { get; set; }
        public double MinAlt { get; set; }
        public double MaxAlt { get; set; }
        public bool IsDone { get; set; }
        public bool IsStart { get; set; }
        public bool IsFinish { get; set; }

        // flight data in relation to waypoint
        public bool IsAATWP { get; set; } = false; // is waypoint an AAT WP
        public bool IsInAATRadius { get; set; } = false; // is flying - aircraft in AAT Waypoint radius?
        public double DistanceTo { get; set; } = 0;
        public double BearingTo { get; set; } = 0;
    }
}
