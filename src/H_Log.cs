/*
 * Appends timestamped lines to a text log file. The constructor opens the file for appending, the
 * static LogWrite hands each entry to Write, and Close releases the writer. Each line joins local
 * time, project name, caller name, a level tag and the message with " | " separators.
 */
using System;
using System.IO;

namespace UsbCharge
{
    public class H_Log
    {
        private StreamWriter file;
        private string projectName = null;

        public H_Log(string logFileName, string projectName)
        {
            this.projectName = projectName;
            file = new StreamWriter(logFileName, true);
        }
        public void Close()
        {
            file.Close();
        }
        public static void LogWrite(H_Log log, LogType logType, string functionName, string message)
        {
            // A null log turns logging off, and the call then does nothing.
            if (log == null) return;
            log.Write(logType, functionName, message);
        }
        private void Write(LogType logType, string functionName, string message)
        {
            string strLogType = "";
            switch (logType)
            {
                case LogType.Info:
                    strLogType = "[INFO]";
                    break;
                case LogType.Warning:
                    strLogType = "[WARNING]";
                    break;
                case LogType.Error:
                    strLogType = "[ERROR]";
                    break;
                // Any other level leaves the tag empty.
                default:
                    break;
            }

            DateTime time = System.DateTime.Now;
            file.WriteLine(time.ToString() + " | " + projectName + " | " + functionName + " | " + strLogType + " " + message);
            // Each line is flushed at once, so entries reach the file even if Close is never
            // called.
            file.Flush();
        }
    }
}
