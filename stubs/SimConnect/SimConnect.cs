/*
 * Stand-in for the simulator's managed SimConnect library (Microsoft.FlightSimulator.SimConnect),
 * with only the members the program calls. The simulator itself is not rebuilt: the samples come
 * from a track file named by the environment variable SIMCONNECT_TRACK, one sample a line, its
 * values separated by ';' in the order of the registered struct's fields. A line "# MSFS 2024"
 * makes it answer as MSFS 2024, otherwise it answers as MSFS 2020. Without a track file the
 * constructor throws, as the real one does when no simulator runs; at the end of the file it
 * sends the quit message.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace Microsoft.FlightSimulator.SimConnect
{
    public enum SIMCONNECT_DATATYPE { INVALID, INT32, INT64, FLOAT32, FLOAT64, STRING8, STRING32, STRING64, STRING128, STRING256 }

    public enum SIMCONNECT_SIMOBJECT_TYPE { USER, ALL, AIRCRAFT, HELICOPTER, BOAT, GROUND }

    public class SIMCONNECT_RECV { }

    public class SIMCONNECT_RECV_OPEN : SIMCONNECT_RECV
    {
        public string szApplicationName;
        public uint dwApplicationVersionMajor;
    }

    public class SIMCONNECT_RECV_SIMOBJECT_DATA_BYTYPE : SIMCONNECT_RECV
    {
        public uint dwRequestID;
        public object[] dwData;
    }

    public delegate void RecvOpenEventHandler(SimConnect sender, SIMCONNECT_RECV_OPEN data);
    public delegate void RecvQuitEventHandler(SimConnect sender, SIMCONNECT_RECV data);
    public delegate void RecvSimobjectDataBytypeEventHandler(SimConnect sender, SIMCONNECT_RECV_SIMOBJECT_DATA_BYTYPE data);

    public class SimConnect : IDisposable
    {
        public const uint SIMCONNECT_UNUSED = 0xFFFFFFFF;

        public event RecvOpenEventHandler OnRecvOpen;
        public event RecvQuitEventHandler OnRecvQuit;
        public event RecvSimobjectDataBytypeEventHandler OnRecvSimobjectDataBytype;

        private readonly Queue<string> samples = new Queue<string>();
        private readonly Queue<uint> requests = new Queue<uint>();
        private readonly uint versionMajor = 11;
        private Type dataType;
        private bool isOpenSent = false;

        public SimConnect(string szName, IntPtr hWnd, uint UserEventWin32, WaitHandle hEventHandle, uint ConfigIndex)
        {
            string track = Environment.GetEnvironmentVariable("SIMCONNECT_TRACK");
            if (string.IsNullOrEmpty(track) || !File.Exists(track))
            {
                throw new COMException("No simulator is running", unchecked((int)0x80004005));
            }
            foreach (string line in File.ReadAllLines(track))
            {
                if (line.StartsWith("#"))
                {
                    if (line.Contains("2024")) versionMajor = 12;
                }
                else if (line.Trim().Length > 0)
                {
                    samples.Enqueue(line);
                }
            }
        }

        public void AddToDataDefinition(Enum DefineID, string DatumName, string UnitsName, SIMCONNECT_DATATYPE DatumType, float fEpsilon, uint DatumID)
        {
        }

        public void RegisterDataDefineStruct<T>(Enum dwID)
        {
            dataType = typeof(T);
        }

        public void RequestDataOnSimObjectType(Enum RequestID, Enum DefineID, uint dwRadiusMeters, SIMCONNECT_SIMOBJECT_TYPE type)
        {
            requests.Enqueue(Convert.ToUInt32(RequestID));
        }

        /// <summary>
        /// Hands out what is due: the open message once, then one sample for each request made
        /// since the last call, and the quit message when the track has no sample left.
        /// </summary>
        public void ReceiveMessage()
        {
            if (!isOpenSent)
            {
                isOpenSent = true;
                OnRecvOpen?.Invoke(this, new SIMCONNECT_RECV_OPEN { szApplicationName = versionMajor == 12 ? "SunRise" : "KittyHawk", dwApplicationVersionMajor = versionMajor });
            }
            while (requests.Count > 0)
            {
                uint request = requests.Dequeue();
                if (samples.Count == 0)
                {
                    OnRecvQuit?.Invoke(this, new SIMCONNECT_RECV());
                    return;
                }
                OnRecvSimobjectDataBytype?.Invoke(this, new SIMCONNECT_RECV_SIMOBJECT_DATA_BYTYPE { dwRequestID = request, dwData = new object[] { toStruct(samples.Dequeue()) } });
            }
        }

        private object toStruct(string line)
        {
            object data = Activator.CreateInstance(dataType);
            string[] values = line.Split(';');
            var fields = dataType.GetFields();
            for (int i = 0; i < fields.Length && i < values.Length; i++)
            {
                fields[i].SetValue(data, Convert.ChangeType(values[i].Trim(), fields[i].FieldType, CultureInfo.InvariantCulture));
            }
            return data;
        }

        public void Dispose()
        {
        }
    }
}
