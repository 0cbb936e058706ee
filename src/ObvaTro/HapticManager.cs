/*
 * Stores a vibration on/off preference in PlayerPrefs and raises onVibration when it changes;
 * Notification, Impact and Selection only log their argument, and IsSupport reports false.
 */
using UnityEngine;

namespace ObvaTro
{
    public static class HapticManager
    {
        const string PREFS_KEY_VIBRATION = "PREFS_KEY_VIBRATION";
        static public EventEx.Type<bool> onVibration = new EventEx.Type<bool>();

        static public bool isVibrationOn
        {
            // A missing key reads as 1, so vibration counts as on until the player turns it off;
            // any stored value above zero means on.
            get { return (PlayerPrefs.GetInt(PREFS_KEY_VIBRATION, 1) > 0) ? true : false; }
            set
            {
                // Assigning the current value again returns early, so onVibration listeners only
                // hear real changes.
                if (isVibrationOn == value)
                    return;
                PlayerPrefs.SetInt(PREFS_KEY_VIBRATION, value ? 1 : 0);
                onVibration.Call(value);
            }
        }

        public static void Notification(NotificationFeedback feedback)
        {
            DebugEmpty.LogFormat("HapticManager.Notification({0})", feedback);
        }

        public static void Impact(ImpactFeedback feedback)
        {
            DebugEmpty.LogFormat("HapticManager.Impact({0})", feedback);
        }

        public static void Selection()
        {
            DebugEmpty.Log("HapticManager.Selection()");
        }

        public static bool IsSupport()
        {
            return false;
        }

        public static void Vibrate(long milliseconds)
        {
        }

        public static void Vibrate(long[] pattern, int repeat)
        {
        }

        public static void Cancel()
        {
        }
    }
}
