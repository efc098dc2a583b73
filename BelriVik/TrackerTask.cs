/*
 * Holds one group task record as plain strings (task name, task and weather data, info text) with
 * an update time, and lists four command values. The constructor runs Clear, so a new item starts
 * with its string fields emptied and the time of creation.
 */
using System;
using System.IO.Compression;
using System.Net.Sockets;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace BelriVik
{
    public class TrackerTaskItem
    {
        public string CMD { get; set; } = string.Empty;
        public string SECRET { get; set; } = string.Empty;
        public string GN { get; set; } = string.Empty;
        public string ID { get; set; } = string.Empty;
        public string TASK { get; set; } = string.Empty;
        public string TASKDATA { get; set; } = string.Empty;
        public string TASKDATAJSON { get; set; } = string.Empty;
        public string TASKINFO { get; set; } = string.Empty;
        public string WEATHER { get; set; } = string.Empty;
        public string WEATHERDATA { get; set; } = string.Empty;
        public DateTime UPDATED { get; set; }

        public TrackerTaskItem() 
        {
            Clear();
        }
        public void Clear()
        {
            CMD = "";
            SECRET = "";
            GN = "";
            ID = "";
            TASK = "";
            TASKDATA = "";
            TASKDATAJSON = "";
            TASKINFO = "";
            WEATHER = "";
            WEATHERDATA = "";
            // UPDATED takes local time from DateTime.Now, both at construction and on each later
            // Clear, not UTC.
            UPDATED = DateTime.Now;
        }
    }

    public enum TrackerTaskCmd 
    {
            UPLOAD,
            RESET,
            CLEAR,
            SET
    }
}
