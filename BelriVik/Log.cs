/*
 * Appends timestamped lines to one log file in the user's temp folder, opening and closing the
 * file on every call. The AddError overloads funnel into two writers: the exception overloads into
 * the three-argument one, and the message overloads into AddError(string, string). AddDebug writes
 * only while IsDebug is true. The message and debug writers swallow their own I/O errors, while
 * the exception writer guards only its stack-trace lookup.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace BelriVik
{
    public static class Log
    {
        public static bool IsDebug = false;
        /// <summary>
        /// Every writer opens this file in append mode, so it grows across runs.
        /// </summary>
        private static string Logfile = Path.Combine(Path.GetTempPath(), "TALTANOR-Tracker.log");

        public static void AddError(Exception ex, string Message, string Text)
        {
            int line = 0;
            string file = "";
            string method = "";

            try
            {
                StackTrace trace = new StackTrace(ex, true);
                // The last frame is the one farthest from the throw point. Without debug symbols,
                // file is null and line is 0. For an exception that was never thrown the trace has
                // no frames, GetFrame(-1) gives null, and the catch keeps the defaults.
                StackFrame frame = trace.GetFrame(trace.FrameCount - 1);
                line = frame.GetFileLineNumber();
                file = frame.GetFileName();
                method = frame.GetMethod().Name;
            }
            catch (Exception)
            {
            }

            using (StreamWriter writer = new StreamWriter(Logfile, true))
            {
                writer.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ffff") + " Exception: " + ex.Message);

                if (ex.InnerException != null)
                    writer.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ffff") + " Inner Exception: " + ex.InnerException.Message);

                writer.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ffff") + " Source File: " + file + " Line: " + line.ToString() + " Method: " + method);

                // Message gets its own line only when it is non-empty, but Text is always written,
                // so an empty Text leaves a blank line.
                if (!string.IsNullOrEmpty(Message))
                    writer.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ffff") + " " + Message);

                writer.WriteLine(Text);
            }
        }

        public static void AddError(Exception ex, string Message)
        {
            AddError(ex, Message, "");
        }

        public static void AddError(string Message)
        {
            AddError(Message, "");
        }

        public static void AddError(Exception ex)
        {
            AddError(ex, "", "");
        }

        public static void AddError(string Message, string Text)
        {
            try
            {
                using (StreamWriter writer = new StreamWriter(Logfile, true))
                {
                    writer.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ffff") + " " + Message);
                    writer.WriteLine(Text);
                }
            }
            catch (Exception)
            {
            }
        }

        public static void AddDebug(string Message)
        {
            // IsDebug is a public field read on each call, so switching it takes effect at once.
            if (IsDebug)
            {
                try
                {
                    using (StreamWriter writer = new StreamWriter(Logfile, true))
                    {
                        writer.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ffff") + " DEBUG " + Message);
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
