/*
 * Writes timestamped, leveled lines to one log file under the user's application data folder.
 * WriteEntry filters by LoggerLevel, formats the line and passes it to writeLine through the
 * delegate's asynchronous BeginInvoke. writeLine serializes writes with loggerLock and trims the
 * file through CleanLog once it passes fifty megabytes. InitLog opens the shared StreamWriter
 * once, and the first entry opens "default.log" if no file has been set. Exceptions inside these
 * methods are caught and ignored.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Common
{
    public static class Logger
    {
        /// <summary>
        /// This is 50 × 1024 × 1024. writeLine compares the open stream's length with it before
        /// each write.
        /// </summary>
        static long _fiftyMegabytes = 52428800; //bytes
        /// <summary>
        /// This is 37.5 × 1024 × 1024. CleanLog keeps this many characters from the end of the
        /// file.
        /// </summary>
        static int _loggerSizeAfterReset = 39321600; //bytes 39[Mb]
        public const int LEVEL_LOW = 0;
        public const int LEVEL_MED = 1;
        public const int LEVEL_HIGH = 2;
        /// <summary>
        /// Lower numbers are more severe, and an entry is written only when its level is at or
        /// below this value. With the default LEVEL_HIGH, errors, warnings and info are all
        /// written.
        /// </summary>
        private static int _loggerLevel = LEVEL_HIGH;

        private static readonly string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\zaltatro Virtual Office\\";
        private static string _logFileName = null;
        private static string _fullLogFilePath;
        private static readonly object loggerLock = new object();
        /// <summary>
        /// The delegate lets writeLine run on a thread-pool thread through BeginInvoke, so callers
        /// do not wait on file I/O. Because each line is queued separately, the order in which
        /// lines reach the file is not fixed by call order.
        /// </summary>
        delegate void Void_String(String param);
        private static Void_String writeLineDelegate = new Void_String(writeLine);

        public static int LoggerLevel
        {
            get
            {
                return _loggerLevel;
            }
            set
            {
                _loggerLevel = value;
            }
        }

        private static StreamWriter writer;

        public static string AppDataPath
        {
            get
            {
                return appDataPath;
            }
        }

        public static string LogFilePathAndName
        {
            get
            {
                // InitLog sets _logFileName back to null when opening fails, so an empty result
                // means no log file is open.
                if (_logFileName == null)
                {
                    return String.Empty;
                }

                return _fullLogFilePath;
            }
        }

        private static void writeLine(String line)
        {
            try
            {
                lock (loggerLock)
                {
                    // With AutoFlush on, the stream length tracks the file size in bytes. If no
                    // writer was ever opened, this throws and the catch below drops the line.
                    if (writer.BaseStream.Length > _fiftyMegabytes)
                    {
                        CleanLog();
                    }
                    writer.WriteLine(line);
                }
            }
            catch
            {
            }
        }

        private static void WriteEntry(object message, int type)
        {
            if (_logFileName == null)
            {
                InitLog("default.log");
            }

            try
            {
                if (type > _loggerLevel)
                {
                    return;
                }
                string shown_type = string.Empty;
                // LEVEL_LOW is labeled ERROR and LEVEL_MED WARNING. Anything else, including
                // LEVEL_HIGH, is labeled INFO.
                switch (type)
                {
                    case LEVEL_LOW:
                        shown_type = "ERROR";
                        break;
                    case LEVEL_MED:
                        shown_type = "WARNING";
                        break;
                    default:
                        shown_type = "INFO";
                        break;
                }
                // The line takes the form "timestamp LEVEL - message". A null message leaves
                // nothing after the dash.
                string line = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " " + shown_type + " - " + (message == null ? null : message.ToString());
                writeLineDelegate.BeginInvoke(line, null, null);
            }
            catch
            {
            }
        }

        private static void CleanLog()
        {
            // Closing first releases the file handle so ReadAllText and WriteAllText can open the
            // file. CleanLog runs inside writeLine's lock, and Close takes the same lock again,
            // which C# lock allows on the same thread.
            if (writer != null)
            {
                Logger.Close();
            }

            if (File.Exists(_fullLogFilePath))
            {
                string text = File.ReadAllText(_fullLogFilePath);
                // Keeps only the last _loggerSizeAfterReset characters and drops the oldest text,
                // so the cut may fall in the middle of a line.
                File.WriteAllText(_fullLogFilePath, text.Substring(text.Length - _loggerSizeAfterReset));
            }
            // The file is reopened in append mode so new lines follow the trimmed text.
            writer = new System.IO.StreamWriter(_fullLogFilePath, true);
            writer.AutoFlush = true;
        }

        private static void Error(object message)
        {
            WriteEntry(message, LEVEL_LOW);
        }

        public static void InitLog(string logFileName)
        {
            // Only the first successful call chooses the file, and later calls are ignored
            // whatever name they pass.
            if (!String.IsNullOrEmpty(_logFileName))
            {
                return;
            }

            try
            {
                _logFileName = logFileName;
                _fullLogFilePath = Path.Combine(appDataPath, _logFileName);
                if (!System.IO.Directory.Exists(appDataPath))
                {
                    System.IO.Directory.CreateDirectory(appDataPath);
                }
                writer = new System.IO.StreamWriter(_fullLogFilePath, true);
                writer.AutoFlush = true;
            }
            catch
            {
                // Clearing the name lets a later InitLog call, or the next WriteEntry, try again.
                _logFileName = null;
            }
        }

        public static void Close()
        {
            try
            {
                lock (loggerLock)
                {
                    writer.Close();
                    writer.Dispose();
                }
            }
            catch
            {
            }
        }

        public static void LogInfo(object message)
        {
            WriteEntry(message, LEVEL_HIGH);
        }

        public static void LogWarning(object message)
        {
            WriteEntry(message, LEVEL_MED);
        }

        public static void LogError(System.Exception exc)
        {
            Logger.Error(exc);
        }

        public static void View()
        {
            try
            {
                // Opens the log with the shell's handler for its extension. Failures, such as no
                // log path yet, are ignored.
                Process.Start(_fullLogFilePath);
            }
            catch
            {

            }
        }
    }
}
