/*
 * Tests Logger through the file it writes: the level prefix of each entry, the level filter, and
 * how the file is trimmed past 52428800 bytes. Each test tags its lines with a new GUID and waits
 * for them, because lines reach the file on another thread.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Common.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void EntriesAreWrittenWithTheirLevel()
        {
            string marker = Guid.NewGuid().ToString();
            // LogError writes the exception's type name and then its message after the ERROR
            // prefix.
            string[] lines = { "INFO - info " + marker, "WARNING - warning " + marker, "ERROR - System.InvalidOperationException: error " + marker };

            Logger.LogInfo("info " + marker);
            Logger.LogWarning("warning " + marker);
            Logger.LogError(new InvalidOperationException("error " + marker));

            string log = Log.WaitFor(tail => lines.All(tail.Contains));
            Assert.All(lines, line => Assert.Contains(line, log));
        }

        [Fact]
        public void EntriesAboveTheLevelAreNotWritten()
        {
            string marker = Guid.NewGuid().ToString();
            // At LEVEL_MED the warning is written and the info line isn't. LEVEL_HIGH is set back
            // in finally so later tests' info lines are written.
            Logger.LoggerLevel = Logger.LEVEL_MED;
            try
            {
                Logger.LogInfo("info " + marker);
                Logger.LogWarning("warning " + marker);

                string log = Log.WaitFor(tail => tail.Contains("warning " + marker));
                Assert.Contains("warning " + marker, log);
                Assert.DoesNotContain("info " + marker, log);
            }
            finally
            {
                Logger.LoggerLevel = Logger.LEVEL_HIGH;
            }
        }

        [Fact]
        public void PastFiftyMegabytesTheLogKeepsItsLast39()
        {
            string marker = Guid.NewGuid().ToString();
            FileInfo file = new FileInfo(Logger.LogFilePathAndName);
            // 52428800 is 50 × 1048576, so this single entry pushes the file past that size.
            Logger.LogInfo(new string('x', 52428800));
            Log.Wait(() => { file.Refresh(); return file.Length > 52428800; });

            Logger.LogInfo("after " + marker);

            // Under Mono, a reader open while the log is rewritten keeps the writer opened next from sharing
            // the file: watch the size alone until the new line is being written.
            Log.Wait(() => { file.Refresh(); return file.Length > 39321600 && file.Length < 52428800; });
            Log.WaitFor(tail => tail.Contains(marker));
            string log = Log.Read(int.MaxValue);
            string last = "INFO - after " + marker + Environment.NewLine;
            Assert.EndsWith(last, log);
            // The text before the new line is exactly 39321600 chars and ends in a line break, so
            // the kept part was cut on a line boundary.
            Assert.Equal(39321600, log.LastIndexOf('\n', log.Length - last.Length) + 1);
        }
    }
}
