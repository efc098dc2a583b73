/*
 * Knows which simulator answered the SimConnect connection, MSFS 2020 or MSFS 2024, and its
 * folders: the LocalState folder of a Microsoft Store or Steam install, where flight plans are
 * copied, and the Weather\Presets folder under it.
 */
using System;
using System.IO;

namespace BelriVik
{
    public static class Sim
    {
        public static bool IsMSFS2020 { get; set; } = false;
        public static bool IsMSFS2024 { get; set; } = false;

        /// <summary>
        /// Set from the connection's open message: application version 12 is MSFS 2024, any
        /// other is MSFS 2020.
        /// </summary>
        public static void SetVersion(uint versionMajor)
        {
            IsMSFS2024 = versionMajor >= 12;
            IsMSFS2020 = !IsMSFS2024;
        }

        /// <summary>
        /// The Store install's LocalState folder, or the Steam install's folder when only that one
        /// exists. Before a sim answered, the MSFS 2020 folders are used.
        /// </summary>
        public static string FolderLocalstate
        {
            get
            {
                string store = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Packages",
                    IsMSFS2024 ? "Microsoft.Limitless_8wekyb3d8bbwe" : "Microsoft.FlightSimulator_8wekyb3d8bbwe", "LocalState");
                string steam = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    IsMSFS2024 ? "Microsoft Flight Simulator 2024" : "Microsoft Flight Simulator");
                return (!Directory.Exists(store) && Directory.Exists(steam)) ? steam : store;
            }
        }

        public static string FolderWeatherPreset => Path.Combine(FolderLocalstate, "Weather", "Presets");
    }
}
