/*
 * Keeps sound and music settings in static fields and persists them, with the Audio and Vibration
 * enabled flags, as integer PlayerPrefs keys; bools pass through Math.Math conversions and times
 * are stored as DateTime binary strings.
 */
using System;
using UnityEngine;

namespace Rennotra
{
    public static class Prefs
    {
        // Controls
        public static float soundVolume = 1.0f;
        public static float musicVolume = 1.0f;
        public static bool soundEnabled = true;
        public static bool musicEnabled = true;

        // Misc
        public static DateTime TimeFromBinary(string key)
        {
            // A missing key falls back to the current time, so an unset timestamp reads as now; a
            // stored string that is not a valid long makes Convert.ToInt64 throw.
            return DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString(key, CurrentBinaryTimeString())));
        }

        public static string CurrentBinaryTimeString()
        {
            return DateTime.Now.ToBinary().ToString();
        }

        /*
         * Bool MISC
         * int can be 0 or 1 for true or false
        */
        public static bool GetBool(string key, int defaultValue = 1)
        {
            return Math.Math.IntToBool(PlayerPrefs.GetInt(key, defaultValue));
        }

        public static bool GetBool(string key, bool defaultValue = true)
        {
            return Math.Math.IntToBool(PlayerPrefs.GetInt(key, Math.Math.BoolToInt(defaultValue)));
        }

        public static void SetBool(string key, bool b)
        {
            PlayerPrefs.SetInt(key, Math.Math.BoolToInt(b));
        }

        public static void SaveGameSettings()
        {
            SetBool("SoundEnabled", soundEnabled);
            SetBool("MusicEnabled", musicEnabled);
            SetBool("AudioEnabled", Audio.enabled);
            SetBool("VibrationEnabled", Vibration.enabled);
        }

        /// <summary>
        /// Load and save use the same four key strings, so renaming a key on only one side loses
        /// that setting; missing keys read with the int default 1.
        /// </summary>
        public static void LoadGameSettings()
        {
            soundEnabled = GetBool("SoundEnabled", 1);
            musicEnabled = GetBool("MusicEnabled", 1);
            Audio.enabled = GetBool("AudioEnabled", 1);
            Vibration.enabled = GetBool("VibrationEnabled", 1);
        }
    }
}
