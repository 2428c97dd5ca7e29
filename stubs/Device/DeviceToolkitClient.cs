// Stand-in for the device toolkit (Nokia.DeviceToolkit.WinPRT); no part of the app.
using System;

namespace Nokia.DeviceToolkit.WinPRT {
    public class DeviceToolkitClient : IDisposable {
        /// <summary>
        /// Set once a restart has been asked for.
        /// </summary>
        public static bool RebootRequested;

        public void SystemReboot() {
            RebootRequested = true;
        }

        public void Dispose() {
        }
    }
}
