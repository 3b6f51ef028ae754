/*
 * Stand-in for TsDotNetLib, the QuickAccess host's library, so that src/UsbCharge.cs builds. Only
 * the members that the plug-in calls are here; the host's pipe service is not rebuilt.
 */
using System;
using System.Diagnostics;
using System.IO.Pipes;

namespace TsDotNetLib
{
    public enum LogType
    {
        FileOnly
    }

    /// <summary>
    /// The host's log; a null log writes nothing.
    /// </summary>
    public class Log
    {
        public static void LogWrite(Log log, LogType logType, string functionName, string message)
        {
            if (log == null) return;
            Trace.WriteLine(DateTime.Now + " | " + functionName + " | " + message);
        }
    }

    public static class Registry
    {
        /// <summary>
        /// Reads an int value under HKEY_LOCAL_MACHINE; a missing key or value reads as 0.
        /// </summary>
        public static int CheckLM(string path, string valueName)
        {
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(path, false))
            {
                return key == null ? 0 : Convert.ToInt32(key.GetValue(valueName));
            }
        }
    }

    /// <summary>
    /// Sends a command to the host's pipe service as one frame: the command byte, the input's
    /// length as a 4-byte int, then the input's bytes. The service answers in the same frame form.
    /// </summary>
    public static class IPCMethods
    {
        public static void SendCommandByNamedPipe(PipeStream pipe, int command, int input)
        {
            Send(pipe, command, BitConverter.GetBytes(input));
        }

        public static void SendCommandByNamedPipe(PipeStream pipe, int command, UInt64 input)
        {
            Send(pipe, command, BitConverter.GetBytes(input));
        }

        private static void Send(PipeStream pipe, int command, byte[] input)
        {
            byte[] frame = new byte[5 + input.Length];
            frame[0] = (byte)command;
            BitConverter.GetBytes(input.Length).CopyTo(frame, 1);
            input.CopyTo(frame, 5);
            pipe.Write(frame, 0, frame.Length);
            pipe.Flush();
        }
    }
}
