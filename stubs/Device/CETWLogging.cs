// Stand-in for the system event log (GlanceWinPRT.CETWLogging); no part of the app.
using System;

namespace GlanceWinPRT {
    /// <summary>
    /// Writes one line per entry to standard error.
    /// </summary>
    public class CETWLogging {
        private static readonly CETWLogging _instance = new CETWLogging();

        public static CETWLogging Instance() {
            return _instance;
        }

        public void LogInfo(string message) {
            Console.Error.WriteLine("INFO: " + message);
        }

        public void LogWarning(string message) {
            Console.Error.WriteLine("WARNING: " + message);
        }

        public void LogError(string message) {
            Console.Error.WriteLine("ERROR: " + message);
        }
    }
}
