/*
 * Base class for scenes, giving lazily cached access to shared managers, fade-in and fade-out
 * coroutines, scene changes and a loading overlay. SceneChange records the active scene name and
 * reports entry into a game scene to the ad manager. It then fades out, stops the indicator and
 * creates a SceneLoader for the next scene. The loading overlay is created once from a prefab
 * under uiroot and raised above every popup panel each time it is shown.
 */
using System;
using System.Collections;
using System.Linq;
using Obnedor.UniLib;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Obnedor
{
    /*
     * 各シーンンの基底クラス
     */
    [RequireComponent (typeof (ResourceUnloader))]
    public abstract class SceneBase : SceneManagerBase
    {
        /// <summary>
        /// Depth base for the loading overlay; with no popup panels the overlay ends up one above
        /// this value.
        /// </summary>
        protected const int NowLoadingDefaultDepth = 100;

        private CommonManager _commonManager;
        /// <summary>
        /// Fetched on first access and cached. dataManager, bgmManager and admanager are all
        /// resolved through this property.
        /// </summary>
        protected CommonManager commonManager
        {
            get
            {
                if (_commonManager == null)
                {
                    _commonManager = CommonManager.GetInstance();
                }
                return _commonManager;
            }
            private set
            {
                _commonManager = value;
            }
        }

        private DataManager _dataManager;
        protected DataManager dataManager
        {
            get
            {
                if (_dataManager == null)
                {
                    _dataManager = commonManager.GetOptionManager<DataManager>();
                }
                return _dataManager;
            }
        }

        private OptionManager _optionManager;
        protected OptionManager optionManager
        {
            get
            {
                if (_optionManager == null)
                {
                    _optionManager = OptionManager.Instance;
                }
                return _optionManager;
            }
        }

        private BGMManager _bgmManager;
        protected BGMManager bgmManager
        {
            get
            {
                if (_bgmManager == null)
                {
                    _bgmManager = commonManager.GetOptionManager<BGMManager>();
                }
                return _bgmManager;
            }
        }

        private AdManager _admanager;
        protected AdManager admanager
        {
            get
            {
                if (_admanager == null)
                {
                    _admanager = commonManager.GetOptionManager<AdManager>();
                }
                return _admanager;
            }
        }

        /// <summary>
        /// Not cached here; every access reads through dataManager.
        /// </summary>
        protected ShanghaiStatus ShStatus
        {
            get
            {
                return dataManager.ShStatus;
            }
        }

        /// <summary>
        /// Set in SceneChange before the switch, so the next scene can read which scene it came
        /// from.
        /// </summary>
        public static string PrevSceneName { get; private set; }

        /*
	     * フェード・インの値に合わせてスクリーンを暗転させる処理
	     */
        protected IEnumerator FadeIn()
        {
            // Without a fade veil the coroutine ends at once. The finish handler is subscribed
            // before the fade starts, so a finish raised during the call is still seen.
            if (commonManager.fadeVeil != null)
            {
                bool isFadeFinish = false;
                commonManager.fadeVeil.onFadeInFinished += () => isFadeFinish = true;
                commonManager.FadeIn();
                while (!isFadeFinish)
                {
                    yield return null;
                }
            }
        }

        /*
        * フェード・アウト処理
        */
        public IEnumerator FadeOut(string nextScene, FadeType type, bool isFade, Action callback)
        {
            bool isFadeFinish = false;
            if (isFade)
            {
                // The three game scene names select the fade variant passed as the first argument.
                bool isOnFade = nextScene == "shanghai" || nextScene == "Unlimited_Shanghai" || nextScene == "Speed_Shanghai";
                commonManager.FadeOut(isOnFade, type);
                commonManager.fadeVeil.onFadeOutFinished += () => isFadeFinish = true;
            }
            else
            {
                // Without a fade, the callback runs in the same frame, with no wait.
                isFadeFinish = true;
            }

            while (!isFadeFinish)
            {
                yield return null;
            }

            if (callback != null) callback();
        }

        /// <summary>
        /// シーン遷移
        /// </summary>
        /// <param name="nextScene"></param>
        /// <returns></returns>
        private IEnumerator SceneChangeInternal(string nextScene, bool isFade, Action callback)
        {
            // The callback given to FadeOut runs after the fade. It stops the indicator, creates
            // the loader, and then runs the caller's callback.
            yield return StartCoroutine(FadeOut(nextScene, FadeType.Normal, isFade, delegate ()
            {
                Indicator.Stop();
                SceneLoader.Create(nextScene, SceneLoader.LoadType.Change);
                if (callback != null)
                    callback();
            }));
        }

        /*
        * シーン遷移処理
        */
        public void SceneChange(string nextScene, bool isFade = true, Action callback = null)
        {
            PrevSceneName = SceneManager.GetActiveScene().name;
            // These are the same three scene names as in FadeOut. Entering one reports the scene
            // and current stamina to the ad manager.
            if (nextScene.Equals("shanghai") || nextScene.Equals("Unlimited_Shanghai") || nextScene.Equals("Speed_Shanghai"))
            {
                ShanghaiStatus status = UserDataUtil.GetShanghaiStatus();
                admanager.EventGotoShanghaiScene(nextScene, status.StaminaCnt);
            }
            StartCoroutine(SceneChangeInternal(nextScene, isFade, callback));
        }
        protected GameObject nowloading;
        public GameObject uiroot;
        public virtual void ShowNowloading()
        {
            if (nowloading == null)
            {
                nowloading = ShanghaiTools.CreateFromResourcePrefabInParent("Prefabs/UI/NowLoadingDisplay", uiroot);
            }
            PopupRoot root = PopupUtil.GetPopupRoot();
            UIPanel[] panels = root.GetComponentsInChildren<UIPanel>();
            int maxDepth = NowLoadingDefaultDepth;
            if (panels.Length > 0)
            {
                // The overlay's depth becomes one above the deepest panel under the popup root.
                // For example, panels at 5 and 40 give 41; with no panels the depth is 101.
                maxDepth = panels.Max(uiPanel => uiPanel.depth);
            }
            nowloading.GetComponent<UIPanel>().depth = maxDepth + 1;
            
            nowloading.SetActive(true);
        }

        public virtual void HideNowloading()
        {
            // Does nothing if the overlay was never created.
            if (nowloading == null)
            {
                return;
            }
            nowloading.SetActive(false);
        }
    }
}
