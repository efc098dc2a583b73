/*
 * Shared helpers for the tests. They reset settings and folders, run local python servers, find
 * the stubs folder, reach private members through reflection, run window messages until a
 * condition holds, and make HTTP requests. Test parallelization is switched off for the assembly
 * because every test uses the same registry key, environment variables and static classes such as
 * WebSrv and Recorder.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelriVik.Tests
{
    /// <summary>
    /// Each test starts from fresh settings in the (emulated) registry: pilot Anna (A1), a new
    /// task folder, a free web port, and the sim folders under that task folder.
    /// </summary>
    static class TestEnv
    {
        public static string Stubs
        {
            get
            {
                // The search walks up from the test binary's folder to the first parent that
                // contains "stubs". If none has one, GetDirectoryName eventually gives null and
                // Path.Combine throws.
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                while (!Directory.Exists(Path.Combine(dir, "stubs"))) dir = Path.GetDirectoryName(dir);
                return Path.Combine(dir, "stubs");
            }
        }

        public static string NewFolder()
        {
            // A GUID in "N" form, 32 hex digits without hyphens, gives each call a folder of its
            // own under the temp directory.
            string dir = Path.Combine(Path.GetTempPath(), "BelriVikTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static int FreePort()
        {
            // Port 0 lets the system pick a free port. The listener is stopped again, so the port
            // is free but not reserved until it is used.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// The default URL is port 1 on loopback, where nothing is expected to answer.
        /// </summary>
        public static string Reset(string serverURL = "http://127.0.0.1:1")
        {
            string folder = NewFolder();
            // XDG_DATA_HOME is set before Sim.FolderWeatherPreset is read, matching the note that
            // the sim folders lie under the task folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
            Environment.SetEnvironmentVariable("SIMCONNECT_TRACK", null);
            Directory.CreateDirectory(Sim.FolderWeatherPreset);
            // With false as the second argument, a missing key does not throw.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\TALTANOR", false);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\TALTANOR"))
            {
                key.SetValue("PilotName", "Anna");
                key.SetValue("PilotID", "A1");
                key.SetValue("GroupName", "TEAM");
                key.SetValue("httpURL", serverURL);
                key.SetValue("TaskFolder", folder);
                // The local web port is stored as text, taken from a port that was free at this
                // moment.
                key.SetValue("httpPollPort", FreePort().ToString());
                // Simbrief and WSG requests go to the same server as the group data, with a
                // trailing slash added.
                key.SetValue("SimbriefURL", serverURL + "/");
                key.SetValue("WSGURL", serverURL + "/");
            }
            return folder;
        }

        public static Tracker NewTracker(string serverURL = "http://127.0.0.1:1")
        {
            Reset(serverURL);
            return new Tracker();
        }

        public static T Field<T>(object owner, string name)
        {
            // Only non-public instance fields are found; an unknown name makes GetField return
            // null and the call throw NullReferenceException.
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        public static object Call(object owner, string name, params object[] args)
        {
            // An exception thrown inside the invoked method reaches the caller wrapped in a
            // TargetInvocationException.
            return owner.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(owner, args);
        }

        /// <summary>
        /// Runs the window's messages until done, so results of server calls get shown.
        /// </summary>
        public static void WaitFor(Func<bool> done)
        {
            // The loop polls every 20 ms for at most 15 seconds and returns quietly on a timeout,
            // leaving the caller's assertions to fail.
            for (DateTime until = DateTime.Now.AddSeconds(15); !done() && DateTime.Now < until; System.Threading.Thread.Sleep(20)) System.Windows.Forms.Application.DoEvents();
        }

        public static string Get(string url)
        {
            // WebClient throws WebException when the server answers with an error status.
            using (var client = new WebClient()) return client.DownloadString(url);
        }

        public static string Post(string url, string body)
        {
            using (var client = new WebClient()) return client.UploadString(url, body);
        }

        /// <summary>
        /// One sample of AircraftDataStruct at a position, in the air unless onGround.
        /// </summary>
        public static AircraftDataStruct Sample(double lat, double lon, double alt, bool onGround = false, double gs = 30)
        {
            // Unless given, the sample is airborne at 30 groundspeed and weighs 450, with DG808S
            // as title and model.
            return new AircraftDataStruct { AircraftTitle = "DG808S", AircraftModel = "DG808S", latitude = lat, longitude = lon, Altitude = alt,
                Groundspeed = gs, SimOnGround = onGround ? 1 : 0, TotalWeight = 450 };
        }
    }

    /// <summary>
    /// A python stand-in from stubs/ on a free port of 127.0.0.1, stopped on Dispose.
    /// </summary>
    sealed class Stub : IDisposable
    {
        /// <summary>
        /// The python process; Dispose kills it.
        /// </summary>
        readonly Process process;
        public readonly string URL;

        public Stub(string script)
        {
            int port = TestEnv.FreePort();
            URL = "http://127.0.0.1:" + port;
            // The script path is quoted, so folders with spaces work, and the port is passed as
            // the only argument.
            process = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(TestEnv.Stubs, script) + "\" " + port) { UseShellExecute = false });
            // The constructor waits for up to 100 × 100 ms = 10 seconds until a TCP connection
            // succeeds; if none does, it returns anyway and later requests fail.
            for (int i = 0; i < 100; i++)
            {
                try { using (new TcpClient("127.0.0.1", port)) return; }
                catch (SocketException) { System.Threading.Thread.Sleep(100); }
            }
        }

        public void Dispose()
        {
            // Kill ends the process at once, without a shutdown of its own.
            process.Kill();
        }
    }
}
