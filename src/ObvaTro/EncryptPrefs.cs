/*
 * Wraps PlayerPrefs: int, float and string pass straight through, while bool, long and double
 * become an int or an invariant string on the way in and are converted back on the way out, so
 * each key must be read with the Get matching its Set.
 */
using System.Globalization;
using UnityEngine;

namespace ObvaTro
{
    /// <summary>
    /// PlayerPrefs under the same keys, with the values kept plainly (no cipher). bool is stored as
    /// the int 1 or 0, long and double as invariant strings. Get returns defaultValue for a missing key.
    /// </summary>
    public static class EncryptPrefs
    {
        public static void SetInt(string key, int value) { PlayerPrefs.SetInt(key, value); }
        public static int GetInt(string key, int defaultValue) { return PlayerPrefs.GetInt(key, defaultValue); }

        public static void SetFloat(string key, float value) { PlayerPrefs.SetFloat(key, value); }
        public static float GetFloat(string key, float defaultValue) { return PlayerPrefs.GetFloat(key, defaultValue); }

        public static void SetString(string key, string value) { PlayerPrefs.SetString(key, value); }
        public static string GetString(string key, string defaultValue) { return PlayerPrefs.GetString(key, defaultValue); }

        public static void SetBool(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); }
        /// <summary>
        /// Any nonzero int reads true, so a 5 written by SetInt gives true; a missing key returns
        /// defaultValue through the 1 or 0 it maps to.
        /// </summary>
        public static bool GetBool(string key, bool defaultValue = false) { return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0; }

        public static void SetLong(string key, long value) { PlayerPrefs.SetString(key, value.ToString(CultureInfo.InvariantCulture)); }
        public static long GetLong(string key, long defaultValue)
        {
            long value;
            // A missing key reads as the empty string, which fails to parse, as does a number past
            // long's range; both return defaultValue.
            return long.TryParse(PlayerPrefs.GetString(key, string.Empty), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        /// <summary>
        /// The round-trip "R" format keeps every digit, so GetDouble parses back the same double.
        /// </summary>
        public static void SetDouble(string key, double value) { PlayerPrefs.SetString(key, value.ToString("R", CultureInfo.InvariantCulture)); }
        public static double GetDouble(string key, double defaultValue)
        {
            double value;
            return double.TryParse(PlayerPrefs.GetString(key, string.Empty), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }
    }
}
