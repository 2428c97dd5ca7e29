// Stand-in for the phone's registry (RegistryUtils); no part of the app.
using System.Collections.Generic;

namespace RegistryUtils {
    /// <summary>
    /// Integer registry values held in memory.
    /// </summary>
    public static class RegistryUtils {
        /// <summary>
        /// Keyed key + "\\" + valueName.
        /// </summary>
        public static Dictionary<string, int> Values = new Dictionary<string, int>();

        public static bool CheckIfRegistryKeyExists(string key, string valueName) {
            return Values.ContainsKey(key + "\\" + valueName);
        }

        /// <summary>
        /// 0 where the value is absent.
        /// </summary>
        public static int GetRegistryValue(string key, string valueName) {
            int value;
            Values.TryGetValue(key + "\\" + valueName, out value);
            return value;
        }

        public static void SetRegistryValue(string key, string valueName, int value) {
            Values[key + "\\" + valueName] = value;
        }
    }
}
