/*
 * Plain data holders: a point with latitude, longitude and altitude, and a line joining two such
 * points.
 */
namespace BelriVik
{
    public class Coordinate
    {
        public double Latitude = 0;
        public double Longitude = 0;
        public double Altitude = 0;
    }

    public class Line
    {
        public Coordinate A;
        public Coordinate B;
    }
}
