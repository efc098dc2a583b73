/*
 * Declares the fixed-layout records SimConnect fills for AI traffic position, the user aircraft's
 * flight values and airport headers; Pack = 1 sequential layout lets each reply be copied straight
 * into the fields in declaration order, so order and types must stay aligned with what is
 * requested.
 */
using System.Runtime.InteropServices;
using Microsoft.FlightSimulator.SimConnect;

namespace BelriVik
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct AIAircraftDataStruct
    {
        public double Latitude;
        public double Longitude;
        public double Altitude;
        public double Pitch;
        public double Bank;
        public double Heading;
    }
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct AircraftDataStruct
    {
        /// <summary>
        /// Title and model are fixed 256-character inline buffers, which keep the struct a constant
        /// size.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string AircraftTitle;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string AircraftModel;
        public double Heading;
        public double longitude;
        public double latitude;
        public double AirspeedIndicated;
        public double AirspeedTrue;
        public double Groundspeed;
        public double LandingVelocity;
        public double VerticalSpeed;
        public double WindDirection;
        public double WindVelocity;
        public double Altitude;
        public double AltitudeGround;
        public double FlapsPos;
        /// <summary>
        /// On-ground, slew and engine states arrive as doubles like the other values here, not as
        /// bools.
        /// </summary>
        public double SimOnGround;
        public double TotalWeight;
        public double B21MacCready;
        public double SpoilersPos;
        public double Slew;
        public double Engine;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct AirportStruct
    {
        /// <summary>
        /// ICAO and Region are 8-character buffers; Runways holds a count, not runway records.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
        public string ICAO;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string Name;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
        public string Region;
        public int Runways;
    }
}
