/*
 * Navigation maths and text helpers collected in the static class Nav, which holds no state except
 * the shared EarthRadiusMeters value. Coordinates move between degree–minute–second text and
 * signed decimal degrees, and decimal degrees pass through DegreesToRadians into spherical
 * formulas for distance, initial bearing, destination point and off-track distance.
 * GetDistanceToLine_m builds on GetBearingDeg, GetDistanceM and GetEarthRadius_m, and the sector
 * and bisector helpers work only on bearings in degrees. The remaining members convert units and
 * read leading numbers or hour:minute values from text, returning 0 on empty or unreadable input.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.Remoting.Messaging;
using System.Text.RegularExpressions;
using System.Threading;
using System.Timers;
using Microsoft.FlightSimulator.SimConnect;
using Newtonsoft.Json;
using Timer = System.Timers.Timer;

namespace BelriVik
{
    #region 导航计算

    public static class Nav
    {
        /// <summary>
        /// Sphere radius shared by GetDistanceM and MToRad; it is public and writable, so changing
        /// it rescales both results at once.
        /// </summary>
        static public double EarthRadiusMeters = 6366710.0;

        #region 永不过时

        #region 字符串操作

        public static double ConvertDMSToDecimal(string dms)
        {
            try
            {
                // Example: "N45°30'36.0\"" splits into "N45", "30" and "36.0"; the non-digit
                // characters are then stripped from degrees and minutes, giving 45 + 30/60 +
                // 36/3600 = 45.51.
                string[] parts = dms.Split(new[] { '°', '\'', '\"' }, StringSplitOptions.RemoveEmptyEntries);
                double degrees = double.Parse((new string(parts[0].Where(char.IsDigit).ToArray()))
                    , CultureInfo.InvariantCulture);
                double minutes = double.Parse((new string(parts[1].Where(char.IsDigit).ToArray()))
                    , CultureInfo.InvariantCulture);
                double seconds = double.Parse(parts[2], (CultureInfo.InvariantCulture));

                double decimalDegrees = degrees + (minutes / 60) + (seconds / 3600);

                // The sign comes only from a leading S or W hemisphere letter; the numeric parts
                // are always read as positive.
                if (dms[0] == 'S' || dms[0] == 'W')
                {
                    decimalDegrees *= -1;
                }

                return decimalDegrees;
            }
            catch (Exception ex)
            {
                // Any split or parse failure is logged, and 0 is returned instead of throwing.
                Log.AddError(ex);
                return 0;
            }
        }

        public static string LongitudeToString(double val)
        {
            int d = (int)val;
            // For negative input, d and m truncate toward zero and carry the sign, so Math.Abs is
            // applied at output; -122.5 gives d = -122, m = -30, s = 0 and prints "122° 30' 0.00\"
            // W".
            int m = (int)(((val - d) * 60));
            double s = ((((val - d) * 60) - m) * 60);

            // The hemisphere letter follows the sign of val, and any value not above zero is
            // labelled W.
            return Math.Abs(d) + "° " + Math.Abs(m) + "' " + $"{Math.Abs(s):0.00}" + "\" " + (val > 0 ? "E" : "W");
        }

        public static string LatitudeToString(double val)
        {
            int d = (int)val;
            int m = (int)(((val - d) * 60));
            double s = ((((val - d) * 60) - m) * 60);

            // Same decomposition as LongitudeToString, with N for values above zero and S
            // otherwise.
            return Math.Abs(d) + "° " + Math.Abs(m) + "' " + $"{Math.Abs(s):0.00}" + "\" " + (val > 0 ? "N" : "S");
        }

        #endregion

        #region 大地线计算

        public static double GetDistanceM(Coordinate p1, Coordinate p2)
        {
            double distance;

            try
            {
                double dLat = DegreesToRadians(p2.Latitude - p1.Latitude);
                double dLon = DegreesToRadians(p2.Longitude - p1.Longitude);

                // Haversine term: a is the squared half-chord between the points, and b is the
                // central angle in radians.
                double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                           Math.Cos(DegreesToRadians(p1.Latitude)) * Math.Cos(DegreesToRadians(p2.Latitude)) *
                           Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
                double b = 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
                distance = EarthRadiusMeters * b;
            }
            catch (Exception)
            {
                // Any arithmetic exception results in a distance of 0.
                distance = 0;
            }

            return distance;
        }

        public static Coordinate GetPointAtBearing(double latitude, double longitude, double distance, double bearing)
        {
            // Destination-point formula on a sphere of this radius; distance is in metres and
            // bearing in degrees clockwise from north. The returned longitude is not wrapped into
            // ±180.
            double R = 6378137; // 地球赤道半径，单位：米

            // 将角度转换为弧度
            double bearingRad = DegreesToRadians(bearing);
            double latitudeRad = DegreesToRadians(latitude);
            double longitudeRad = DegreesToRadians(longitude);

            // 计算结果点的纬度
            double endLatitudeRad =
                Math.Asin(Math.Sin(latitudeRad) * Math.Cos(distance / R) +
                          Math.Cos(latitudeRad) * Math.Sin(distance / R) * Math.Cos(bearingRad));

            // 计算结果点的经度
            double endLongitudeRad = longitudeRad + Math.Atan2(Math.Sin(bearingRad) * Math.Sin(distance / R) * Math.Cos(latitudeRad),
                Math.Cos(distance / R) - Math.Sin(latitudeRad) * Math.Sin(endLatitudeRad));

            return new Coordinate()
            {
                Latitude = RadiansToDegrees(endLatitudeRad),
                Longitude = RadiansToDegrees(endLongitudeRad)
            };
        }

        public static double GetDistanceM(double lat1, double lon1, double lat2, double lon2)
        {
            return GetDistanceM(new Coordinate() { Latitude = lat1, Longitude = lon1 },
                new Coordinate() { Latitude = lat2, Longitude = lon2 });
        }

        public static (double x, double y, double z) ToXyz(double latitude, double longitude, double altitude)
        {
            var cosLatitude = Math.Cos(DegreesToRadians(latitude));
            var sinLatitude = Math.Sin(DegreesToRadians(latitude));
            var cosLongitude = Math.Cos(DegreesToRadians(longitude));
            var sinLongitude = Math.Sin(DegreesToRadians(longitude));
            // Points are placed on a sphere with a fixed radius of 500, with z pointing toward the
            // north pole and x toward longitude 0 on the equator.
            var r = 500;
            return (r * cosLatitude * cosLongitude, r * cosLatitude * sinLongitude, r * sinLatitude);
        }

        public static double GetBearingDeg(Coordinate p1, Coordinate p2)
        {
            // 将经纬度转换为弧度
            double lat1 = DegreesToRadians(p1.Latitude);
            double lon1 = DegreesToRadians(p1.Longitude);
            double lat2 = DegreesToRadians(p2.Latitude);
            double lon2 = DegreesToRadians(p2.Longitude);

            // 计算经度差
            double dLon = lon2 - lon1;

            // 计算航向角
            double y = Math.Sin(dLon) * Math.Cos(lat2);
            double x = Math.Cos(lat1) * Math.Sin(lat2) - Math.Sin(lat1) * Math.Cos(lat2) * Math.Cos(dLon);
            // Initial great-circle bearing; for example, moving east along the equator gives y > 0
            // and x = 0, so the result is 90. The final modulo maps the (-180, 180] output of
            // Atan2 into [0, 360).
            double radians = Math.Atan2(y, x);

            // 将弧度转换为度数
            double degrees = RadiansToDegrees(radians);

            // 返回航向角
            return (degrees + 360) % 360;
        }

        public static double GetEarthRadius_m(double latitude)
        {
            // 地球半径（千米）
            const double equatorialRadius = 6378.137;
            const double polarRadius = 6356.752;

            // 将纬度转换为弧度
            var latitudeRadians = DegreesToRadians(latitude);

            // 计算半径
            var sinLatitude = Math.Sin(latitudeRadians);
            var cosLatitude = Math.Cos(latitudeRadians);
            // Geocentric radius of an ellipsoid at this latitude: the result is 6378137 m at the
            // equator and 6356752 m at the poles.
            var radiusAtLatitudeNumerator = Math.Pow(Math.Pow(equatorialRadius, 2) * cosLatitude, 2) +
                                            Math.Pow(Math.Pow(polarRadius, 2) * sinLatitude, 2);
            var radiusAtLatitudeDenominator = Math.Pow(equatorialRadius * cosLatitude, 2) +
                                              Math.Pow(polarRadius * sinLatitude, 2);
            double radiusAtLatitude = Math.Sqrt(radiusAtLatitudeNumerator / radiusAtLatitudeDenominator);

            // 转换为米
            return radiusAtLatitude * 1000;
        }

        public static double GetDistanceToLine_m(Coordinate P, Line line)
        {
            double EarthRadius_m = GetEarthRadius_m(P.Latitude);

            //求飞机P相对于起始点的方位
            double Angle_BPN = GetBearingDeg(line.A, P);
            double Angle_NBA = GetBearingDeg(line.A, line.B);

            // Bearing of P relative to the leg direction, measured from A; a value between 90 and
            // 270 means P lies behind A, so the nearest point is A itself.
            double Angle_BPNA = (Angle_BPN - Angle_NBA + 360) % 360;
            if (Angle_BPNA > 90 && Angle_BPNA < 270)
                return GetDistanceM(line.A, P);

            // Matching test from the B end: a result between 90 and 270 means P lies beyond B, so
            // the distance to B is returned.
            double Angle_BPSB = (180 - GetBearingDeg(line.B, P) + Angle_NBA + 360) % 360;
            if (Angle_BPSB > 90 && Angle_BPSB < 270)
                return GetDistanceM(line.B, P);

            double BN = GetDistanceM(line.A, P);
            // Cross-track distance: asin(sin(d/R)·sin(θ))·R, where d is the distance from A to P
            // and θ is P's bearing relative to the leg; Abs drops the left or right side.
            double distance = Math.Abs(Math.Asin(Math.Sin(BN / EarthRadius_m) * Math.Sin(DegreesToRadians(Angle_BPN - Angle_NBA))) * EarthRadius_m);

            return (distance);
        }
        #endregion

        #region 判断是否在扇区里面

        public static bool InSector(double legBearing, double wpBearing, double sectorSize)//判断是否在扇区里面
        {
            /* determine limits */
            double min = legBearing - sectorSize / 2;

            // Lower edge of the sector, wrapped into [0, 360).
            if (min < 0) min += 360;

            /* adjust sign */
            double bearing = min - wpBearing;

            if (bearing < -180) bearing += 360;
            else if (bearing > 180) bearing -= 360;

            // Example: legBearing 90 and sectorSize 60 give min = 60. For wpBearing 80 the
            // difference is -20, which is inside [-60, 0], so the result is true; for wpBearing
            // 130 it is -70, so the result is false.
            return bearing >= -sectorSize && bearing <= 0;
        }


        public static double BearingDeltaDeg(double bearingA, double bearingB)
        {
            // Signed turn from A to B in (-180, 180]. For A = 350 and B = 10 the result is 20; for
            // A = 10 and B = 350, 340 becomes -20. Adding 360 keeps the modulo positive only for
            // inputs of at least -360.
            double delta = ((bearingB + 360) % 360 + 360 - (bearingA + 360) % 360) % 360;
            return (Math.Abs(delta) <= 180) ? delta : delta - 360;
        }
        #endregion

        #region 求角平分线

        public static double GetBisector(double track_in, double track_out)
        {
            // Average of the tracks turned by 90°. For 0 and 90 this gives 135; that is more than
            // 90 from track_in, so 180 is added, giving 315. For 90 and 180 the result is 225 +
            // 180 - 360 = 45.
            var bisector = ((track_in + track_out) / 2.0) + 90;
            var downleftFlag = bisector > track_in ? bisector - track_in : track_in - bisector;
            if (downleftFlag > 90 && downleftFlag < 270)
            {
                bisector += 180;
            }
            //角平分线
            if (bisector >= 360)
            {
                // Only one 360 is subtracted, which is enough for inputs within [0, 360).
                bisector = bisector - 360;
            }

            return bisector;
        }

        #endregion

        public static double MToRad(double distance)
        {
            // Converts an arc length into its central angle in radians on the EarthRadiusMeters
            // sphere.
            return distance / EarthRadiusMeters;
        }

        public static double KgToLbs(double Kg) => Kg * 2.20462;
        #endregion

        #region  单位转换

        public static double DegreesToRadians(double degrees) => degrees * Math.PI / 180;

        public static double RadiansToDegrees(double radians) => radians * 180.0 / Math.PI;
        public static double MToNm(double m) => m * 0.000539956803;
        public static double MToMiles(double m) => m * 0.000621371192237340;
        public static double MToft(double m) => m * 3.28084;
        public static double KphToKn(double kph) => kph * 0.539957;
        public static double ftToM(double ft) => ft / 3.28084;

        public static double MsToKph(double speedInMps)
        {
            return speedInMps * 3.6;
        }

        //km/h转m/s
        public static double KphToMs(double speedInKmph)
        {
            return speedInKmph / 3.6;
        }

        public static double MsToKn(double speedInMps)
        {
            return speedInMps * 1.94384;
        }

        #endregion

        #region 字符串分割

        public static double GetFirstDigits(string Text)
        {
            if (string.IsNullOrWhiteSpace(Text))
            {
                return 0;
            }
            // Matches only an unsigned number at the very start of the text: "12.5kg" gives 12.5,
            // while "-3" or " 5" give 0.
            Match match = Regex.Match(Text, @"^\d+(\.\d+)?");
            return match.Success ? Convert.ToDouble(match.Value, CultureInfo.InvariantCulture) : 0;

        }

        public static int GetSecondsFromTime(string Text)
        {
            if (string.IsNullOrWhiteSpace(Text))
            {
                return 0;
            }

            // Only hours and minutes are used, so "1:30" gives 5400 and any seconds field is
            // ignored.
            string[] texts = Text.Split(':');
            int hour = 0, mins = 0;

            // A part that fails to parse leaves its value at 0 and does not raise an error.
            int.TryParse(texts[0], out hour);

            if (texts.Length > 1)
                int.TryParse(texts[1], out mins);

            return hour * 3600 + mins * 60;

        }
        #endregion
    }

    #endregion

}
