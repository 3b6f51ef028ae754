/*
 * Checks H_Log's line format by writing five entries through the static LogWrite into a temporary
 * file, then reading the lines back.
 */
using System;
using System.IO;
using Xunit;

namespace UsbCharge.Tests
{
    public class LogTests
    {
        [Fact]
        public void LogWriteWritesOneTaggedLinePerCallAndNothingForANullLog()
        {
            string path = Path.GetTempFileName();
            H_Log log = new H_Log(path, "UsbCharge");

            H_Log.LogWrite(log, LogType.Info, "OnLoad", "Init Log Successfully");
            H_Log.LogWrite(log, LogType.Warning, "OnLoad", "warned");
            H_Log.LogWrite(log, LogType.Error, "OnLoad", "failed");
            // A LogType value outside the named ones is expected to get an empty tag, which leaves
            // two spaces before the message.
            H_Log.LogWrite(log, (LogType)7, "OnLoad", "untagged");
            // A null log must write nothing, so five calls should leave only four lines.
            H_Log.LogWrite(null, LogType.Error, "OnLoad", "lost");
            log.Close();

            string[] lines = File.ReadAllLines(path);
            File.Delete(path);
            Assert.Equal(4, lines.Length);
            // Splitting on " | " should give four fields: a timestamp that DateTime.Parse accepts,
            // the constructor's name, the function and the tagged message.
            string[] parts = lines[0].Split(" | ");
            Assert.Equal(4, parts.Length);
            DateTime.Parse(parts[0]);
            Assert.Equal(new[] { "UsbCharge", "OnLoad", "[INFO] Init Log Successfully" }, parts[1..]);
            Assert.EndsWith(" | OnLoad | [WARNING] warned", lines[1]);
            Assert.EndsWith(" | OnLoad | [ERROR] failed", lines[2]);
            Assert.EndsWith(" | OnLoad |  untagged", lines[3]);
        }
    }
}
