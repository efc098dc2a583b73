/*
 * Turns tracker items into a colon-separated text feed: a !GENERAL header with version, update
 * time and client count, then one !CLIENTS line per item, and writes it to a file.
 */
using System;
using System.IO;

namespace BelriVik
{
    public static class Whazzup
    {
        /// <summary>
        /// Colons in text fields become '_' because ':' separates fields; fixed literals fill the
        /// remaining slots, and en-US culture keeps '.' as the decimal separator.
        /// </summary>
        public static string ToString(TrackerItem Item)
        {
            var culture = new System.Globalization.CultureInfo("en-US");
            return string.Format(
                    "{0}:{0}:{1}:PILOT::{2}:{3}:{4}:{5}:{6}:::::{11}:B:6:{7}:0:50:0:I:::::::::{8}:::::::{12}:{13}:1:1:1::S:0:{10}:0:40:",
                    //1) IDENT
                    Item.ID,
                    //2) NAME
                    Item.NAME.Replace(':', '_'),
                    //3) LAT
                    Item.LAT.ToString(culture),
                    //4) LON
                    Item.LON.ToString(culture),
                    //5) MSL
                    Item.MSL.ToString(culture),
                    //6) GS
                    Item.GS.ToString(culture),
                    //7) AC
                    Item.AC.Replace(':', '_'),
                    "1200",
                    "VFR",
                    "",
                    Math.Round(Item.TH, 0).ToString(culture),
                    "SOUTH EAST ASIA",
                    DateTime.Now.ToString("yyyyMMddHHmmss"),
                    Item.GN.Replace(':', '_')
                    );
        }
        /// <summary>
        /// The client count in the header is taken from the same list that the loop writes out.
        /// </summary>
        public static string ToString(TrackerItems Items)
        {
            var WhazzupData = string.Format("!GENERAL\nVERSION = {0}\nRELOAD = 1\nUPDATE = {1}\nCONNECTED CLIENTS = {2}\nCONNECTED SERVERS = 0\n"
                                            , "1"
                                            , DateTime.Now.ToString("yyyyMMddHHmmss")
                                            , Items.ITEMS.Count.ToString())
                                            + "!CLIENTS\n";

            foreach (TrackerItem Item in Items.ITEMS)
            {
                WhazzupData += ToString(Item) + "\n";
            }

            return WhazzupData;
        }

        /// <summary>
        /// Write errors are logged with the file name and not rethrown, so callers get no failure
        /// signal.
        /// </summary>
        public static void ToFile(string WhazzupData, string Filename)
        {
            try
            {
                File.WriteAllText(Filename, WhazzupData);
            }
            catch (Exception ex)
            {
                Log.AddError(ex, "whazzup ToFile", Filename);
            }
        }

    }
}
