/*
 * Gathers the path and extension strings used by the ad library's editor tooling. The absolute
 * folders are built from UnityEngine.Application.dataPath, while the editor setting paths are
 * project-relative and start with Assets/.
 */
namespace Obnedor.Ads
{
    public sealed class Consts
    {
        /// <summary>
        /// Static initialisers run in textual order, so a field that combines others must stay
        /// below the fields it uses.
        /// </summary>
        public static string LIBRARY_ROOT_DIR = UnityEngine.Application.dataPath + "/ObnedorAds";
        public static string TAPJOY_SETTING_DIR = UnityEngine.Application.dataPath + "/Tapjoy";
        public static string ANDROID_MANIFEST_DIR = UnityEngine.Application.dataPath + "/Plugins/Android";

        public static string MEDIATION_ANDROID_ASSETS_SOURCE_DIR = LIBRARY_ROOT_DIR + "/Fyber/Editor/Resources/Mediation";
        /// <summary>
        /// This aliases the Android plugin folder. The assets folder and the js rename pair below
        /// are suffixes that start with a slash and are appended to a base directory.
        /// </summary>
        public static string MEDIATION_ANDROID_ASSETS_MOVE_DIR = ANDROID_MANIFEST_DIR;
        public static string MEDIATION_ANDROID_ASSETS_DIR = "/assets";
        public static string MEDIATION_ANDROID_ASSETS_RENAME_SOURCE = "/js/mraid.js.txt";
        public static string MEDIATION_ANDROID_ASSETS_RENAME_TARGET = "/js/mraid.js";

        /// <summary>
        /// Ends with a slash so the bundle asset paths below can be appended directly.
        /// </summary>
        public static string MEDIATION_EDITOR_SETTING_ROOT_DIR = "Assets/ObnedorAds/Fyber/Editor/Resources/Mediation/";
        public static string MEDIATION_EDITOR_SETTING_TAPJOY_PATH = MEDIATION_EDITOR_SETTING_ROOT_DIR + "Tapjoy/TapJoyFyberBundle.asset";
        public static string MEDIATION_EDITOR_SETTING_UNITY_ADS_PATH = MEDIATION_EDITOR_SETTING_ROOT_DIR + "UnityAds/UnityAdsFyberBundle.asset";

        /// <summary>
        /// Ends with a slash so the projmods file names can be appended directly.
        /// </summary>
        public static string MEDIATION_PROJMODS_ROOT_PATH = LIBRARY_ROOT_DIR + "/Fyber/iOS/mediation/";
        public static string MEDIATION_PROJMODS_TAPJOY_PATH = MEDIATION_PROJMODS_ROOT_PATH + "Tapjoy.projmods";
        public static string MEDIATION_PROJMODS_UNITY_ADS_PATH = MEDIATION_PROJMODS_ROOT_PATH + "UnityAds.projmods";

        public static string META_EXT = ".meta";

        public static string LIBRARY_SETTING_DATA_ROOT_DIR = "Resources/ObnedorAdsData";
        public static string UNITY_PACKAGE_IMPORT_COMMAND_MENU_PATH = "Assets/Import Package/Custom Package...";
    }
}
