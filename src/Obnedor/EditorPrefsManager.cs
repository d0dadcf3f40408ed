/*
 * Offers a prefs-style API for dummy dates, random seeds and a save-data flag, but no method reads
 * or writes anything. Date getters return the caller's default and string getters return null.
 * Setters and deletes do nothing. Seed queries report no seed and zero, and GetSaveDataJamming
 * reports true. Callers therefore always run on their own fallbacks.
 */
using System;
using UnityEngine;

namespace Obnedor
{
    public sealed class EditorPrefsManager
    {
        private const string DUMMY_SERVER_DATE_KEY = "DUMMY_SERVER_DATE";
        private const string DUMMY_LOCAL_DATE_KEY = "DUMMY_LOCAL_DATE";
        private const string DUMMY_CONTINUE_DATE_KEY = "DUMMY_CONTINUE_DATE";
        private const string DUMMY_SET_SERVER_DATE_KEY = "DUMMY_SET_SERVER_DATE";
        private const string ENV_SEED_KEY = "Shanghai_GameController_RandomSeed";
        private const string ENV_FORCE_SEED_KEY = "Shanghai_GameController_ForceRandomSeed";
        private const string ENV_SAVE_DATA_JAMMING_KEY = "Shanghai_GameController_SaveDataJammin";

        /// <summary>
        /// Callers should pass the date they actually want, since it comes straight back.
        /// </summary>
        public static DateTime GetServerDate(DateTime def) { return def; }
        public static string GetServerDateStr() { return null; }
        public static void SetServerDate(string dateStr) { }

        public static DateTime GetLocalDate(DateTime def) { return def; }
        public static string GetLocalDateStr() { return null; }

        public static void SetLocalDate(string dateStr) { }

        public static void DeleteAll() { }

        public static DateTime GetContinueDate(DateTime def) { return def; }
        public static string GetContinueDateStr() { return null; }

        public static DateTime GetSetServerDate(DateTime def) { return def; }
        public static string GetSetServerDateStr() { return null; }
        public static void SetSetServerDate(string dateStr) { }
    

        public static void SetContinueDate(string dateStr) { }

        public static bool HasSeed() { return false; }
        /// <summary>
        /// The value is discarded, so a later HasSeed still returns false and GetSeed still returns
        /// 0.
        /// </summary>
        public static void SaveSeed(int speed) { }
        public static int GetSeed() { return 0; }

        public static bool IsSetForceSeed() { return false; }
        public static void SetForceSeed() { }
        public static void SetForceSeed(int seed) { }
        /// <summary>
        /// deleteKey changes nothing; the result is 0 whether or not SetForceSeed was called first.
        /// </summary>
        public static int GetForceSeed(bool deleteKey = true) { return 0; }
        public static void DeleteForceSeed() { }

        public static void SetSaveDataJamming(bool flag) { }
        /// <summary>
        /// Fixed at true no matter what SetSaveDataJamming was given.
        /// </summary>
        public static bool GetSaveDataJamming() { return true; }
    }
}
