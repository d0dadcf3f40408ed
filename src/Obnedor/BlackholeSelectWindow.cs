/*
 * A window for starting a black-hole stage. Create instantiates the prefab under the shared popup
 * root and calls SetData, which shows a number read from the stage's dat bytes, lights level stars
 * and shows the limited-play counter. GameMainStart uses up one play, stores the stage in the
 * next-scene parameters and switches to the mini scene; when the counter is 0 it opens the limited
 * window instead. onInfomation replaces this window with the how-to window.
 */
using System;
using UnityEngine;

namespace Obnedor
{

    public class BlackholeSelectWindow : MonoBehaviour
    {
        private StageDataColumn data;

        [Serializable]
        public class UIParts
        {
            public GameObject rankupSprite;
            public UICustomFontLabel stageNumberLabel;
            public UISprite[] LevelStars;
            public GameObject seltaroRoot;
            public GameObject LimitedObj;
            public UICustomFontLabel LimitedNum;
        }

        public UIParts uiParts;
        public UIAtlas atlas;


        private void SetData(StageDataColumn stage)
        {

            //  リミテッドボタンに来たときに上限枠がなかったら、ここでリミテッドボタンを消す
            if (CommonManager.GetInstance().bhManager.Counter == -1)
            {
                uiParts.LimitedObj.SetActive(false);
            }

            data = stage;
            // The label shows the number that getSeltaroNumFromDatFile returns for the stage's dat
            // bytes.
            uiParts.stageNumberLabel.text = ShanghaiLib.ShanghaiManager.getSeltaroNumFromDatFile(stage.DatFile.bytes).ToString();
            int idx = 0;
            // Stars up to StageLevel are on: with five star sprites and level 3, the first three
            // are on and the last two are off.
            foreach (UISprite star in uiParts.LevelStars)
            {
                if (idx < stage.StageLevel)
                {
                    star.spriteName = "window_game_level_star_on";
                }
                else
                {
                    star.spriteName = "window_game_level_star_off";
                }
                idx++;
            }

            // The counter is written even when it is -1; in that case the limited panel has
            // already been hidden.
            uiParts.LimitedNum.text = "" + CommonManager.GetInstance().bhManager.Counter;



        }

        private void GameMainStart()
        {
            // Only a counter of exactly 0 blocks play. A positive counter drops by one per start
            // (3 becomes 2), and a negative one, such as -1, passes through unchanged.
            if (CommonManager.GetInstance().bhManager.Counter != 0)
            {
                if (CommonManager.GetInstance().bhManager.Counter > 0)
                {
                    CommonManager.GetInstance().bhManager.Counter--;
                }
                // Any positive value is set to 2, and 0 is left alone.
                if (CommonManager.GetInstance().bhManager.BlackHole > 0)
                {
                    CommonManager.GetInstance().bhManager.BlackHole = 2; //1だと落下シーンが起こる
                }

                // Removing first keeps the Add from meeting an existing entry left by an earlier
                // start.
                if (CommonManager.GetInstance().nextSceneParm.ContainsKey(NextSceneParamKey.StageLevelParam))
                {
                    CommonManager.GetInstance().nextSceneParm.Remove(NextSceneParamKey.StageLevelParam);
                }
                CommonManager.GetInstance().nextSceneParm.Add(NextSceneParamKey.StageLevelParam, data);
                StageSelectVer2SceneManager manager = ShanghaiTools.FindObject<StageSelectVer2SceneManager>();
                manager.SceneChange("Shanghai_mini", true);
                GetComponent<UIWindow>().Close();
            }
            else
            {
                UIWindow window = GetComponent<UIWindow>();
                // The limited window is created in the popup root before this window closes.
                UIWindow limitedWindow = ShanghaiTools.CreateFromResourcePrefabInParent<UIWindow>("Prefabs/UI/StageBHLimitedWindow", CommonManager.GetInstance().popupRoot.gameObject);
                window.Close();
            }


        }



        void onInfomation()
        {
            UIWindow selectWindow = GetComponent<UIWindow>();
            UIWindow hawToWindow = ShanghaiTools.CreateFromResourcePrefabInParent<UIWindow>("Prefabs/UI/StageBHHowtoWindow", CommonManager.GetInstance().popupRoot.gameObject);
            selectWindow.Close();
        }

        /// <summary>
        /// The only path here that sets data, so GameMainStart relies on windows made through this
        /// factory.
        /// </summary>
        public static BlackholeSelectWindow Create(StageDataColumn stage)
        {
            BlackholeSelectWindow window = ShanghaiTools.CreateFromResourcePrefabInParent<BlackholeSelectWindow>("Prefabs/UI/StageSelect/BlackholeSelectWindow", CommonManager.GetInstance().popupRoot.gameObject);
            window.SetData(stage);
            return window;
        }
    }
}
