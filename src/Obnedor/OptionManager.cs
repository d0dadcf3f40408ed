/*
 * Holds the player's option flags in one lazily created instance and saves them as a JSON
 * dictionary through SaveDataUtility. The private constructor loads the file, or writes defaults
 * on first run. Every flag setter rewrites the whole file at once. A second file holds only the 3D
 * view flag and is written by Once_Write_3DView.
 */
using System.Collections.Generic;
using System.IO;
using MiniJSON;
using UnityEngine;

namespace Obnedor
{
    sealed public class OptionManager
    {
        static OptionManager instance;
        /// <summary>
        /// Created on first access, and creating it reads or creates the option file.
        /// </summary>
        public static OptionManager Instance
        {
            get {
                if (instance == null)
                {
                    instance = new OptionManager();
                }
                return instance;
            }
        }

        #region 設定値
        bool isPlayingBgm;
        public bool IsPlayingBgm
        {
            get { return isPlayingBgm; }
            set
            {
                isPlayingBgm = value;
                // Each assignment saves immediately, even when the value is unchanged. The other
                // setters below behave the same way.
                WriteFile();
            }
        }

        /// <summary>
        /// Read-only alias of the BGM flag.
        /// </summary>
        public bool Sound
        {
            get
            {
                return isPlayingBgm;
            }
        }

        bool isPlayingSe;
        public bool IsPlayingSe
        {
            get { return isPlayingSe; }
            set
            {
                isPlayingSe = value;
                WriteFile();
            }
        }

        bool is3dView;
        public bool Is3dView
        {
            get { return is3dView; }
            set
            {
                is3dView = value;
                WriteFile();
            }
        }

        /// <summary>
        /// Starts true, so it stays on when an existing file lacks its key.
        /// </summary>
        bool isSeltaroScale = true;
        public bool IsSeltaroScale
        {
            get { return isSeltaroScale; }
            set
            {
                isSeltaroScale = value;
                WriteFile();
            }
        }

        bool isHardGame;
        public bool IsHardGame
        {
            get { return isHardGame; }
            set
            {
                isHardGame = value;
                WriteFile();
            }
        }

        /// <summary>
        /// Fixed at true. It is saved under its key, but ReadFile never reads it back.
        /// </summary>
        public bool IsAutoGreeting
        {
            get {
                return true;
            }
        }

        #endregion 設定値

        #region ファイル
        /// <summary>
        /// Field initializers run before the constructor body, so both paths are already set when
        /// ReadFile runs.
        /// </summary>
        private readonly string FILE_PATH = Application.persistentDataPath + "/option.dat";

        //初回3Dビューが100%になるようにチェックするためのファイルパス
        private readonly string ONETIME_FILE_PATH = Application.persistentDataPath + "/cc.dat";

        const string KEY_BGM = "is_playing_bgm";
        const string KEY_SE = "is_playing_se";
        const string KEY_3D_VIEW = "is_3d_view";
        const string KEY_DIFFICULTY = "is_hard_game";
        const string KEY_SELTARO_SCALE = "is_seltaro_scale";
        const string KEY_AUTO_GREETING = "is_auto_greeting";


        private OptionManager()
        {
            ReadFile();
        }


        public bool IsExistFile()
        {
            return File.Exists(FILE_PATH);
        }

        public bool IsExistFile_3DView()
        {
            return File.Exists(ONETIME_FILE_PATH);
        }

        public void Once_Write_3DView()
        {
            // Only the current 3D flag goes into this file. IsExistFile_3DView reports whether it
            // has been written.
            var dict = new Dictionary<string, object>
            {
                { KEY_3D_VIEW, Is3dView},
            };

            string json = Json.Serialize(dict);
            SaveDataUtility.WriteBytesFromText(ONETIME_FILE_PATH, json, 16777216, true);
        }


        void ReadFile()
        {
            if (File.Exists(FILE_PATH))
            {
                string file_str = SaveDataUtility.ReadTextFromBinaryFile(FILE_PATH, true);
                var set_dict = Json.Deserialize(file_str) as Dictionary<string, object>;

                // A missing key leaves its field as initialized, so a file without some keys still
                // loads. That means false for most flags and true for isSeltaroScale.
                if(set_dict.ContainsKey(KEY_BGM)){
                    isPlayingBgm = (bool)set_dict[KEY_BGM];
                }
                if(set_dict.ContainsKey(KEY_SE)){
                    isPlayingSe = (bool)set_dict[KEY_SE];
                }
                if(set_dict.ContainsKey(KEY_3D_VIEW)){
                    is3dView = (bool)set_dict[KEY_3D_VIEW];
                }
                if(set_dict.ContainsKey(KEY_DIFFICULTY)){
                    isHardGame = (bool)set_dict[KEY_DIFFICULTY];
                }
                if(set_dict.ContainsKey(KEY_SELTARO_SCALE)){
                    isSeltaroScale = (bool)set_dict[KEY_SELTARO_SCALE];
                }
            }
            else
            {
                // On first run, four flags are turned on and hard mode stays off. They are then
                // saved, so IsExistFile returns true afterwards.
                isPlayingBgm = true;    //初期値をON
                isPlayingSe = true;     //初期値をON
                is3dView = true;
                isSeltaroScale = true;      //デフォルトON
                WriteFile();
            }
        }

        void WriteFile()
        {
            var dict = new Dictionary<string, object>
            {
                { KEY_BGM, IsPlayingBgm},
                { KEY_SE, IsPlayingSe},
                { KEY_3D_VIEW, Is3dView},
                { KEY_DIFFICULTY, IsHardGame},
                { KEY_SELTARO_SCALE, IsSeltaroScale},
                { KEY_AUTO_GREETING, IsAutoGreeting },
            };

            string json = Json.Serialize(dict);
            SaveDataUtility.WriteBytesFromText(FILE_PATH, json, 16777216, true);
        }
        #endregion ファイル
    }
}
