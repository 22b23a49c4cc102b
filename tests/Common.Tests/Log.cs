using System;
using System.IO;
using System.Threading;
using Xunit;

// The Logger, the registry and the settings are shared by the whole process: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Common.Tests
{
    /// <summary>
    /// Reads the library's log file.
    /// </summary>
    static class Log
    {
        static Log()
        {
            Logger.InitLog("tests.log");
        }

        /// <summary>
        /// The log's last bytes, as text.
        /// </summary>
        public static string Read(int lastBytes)
        {
            using (var stream = new FileStream(Logger.LogFilePathAndName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
            {
                stream.Seek(Math.Max(0, stream.Length - lastBytes), SeekOrigin.Begin);
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Lines are written on another thread: waits, ten seconds at most, until the log's last megabyte
        /// shows what is wanted, and gives that megabyte.
        /// </summary>
        public static string WaitFor(Func<string, bool> wanted)
        {
            string tail = null;
            Wait(() => wanted(tail = Read(1 << 20)));
            return tail;
        }

        public static void Wait(Func<bool> done)
        {
            for (int i = 0; i < 100 && !done(); i++)
            {
                Thread.Sleep(100);
            }
        }
    }
}
