/*
 * Runs the stage-select star chart: it owns a normal map and a hard map and a constellation
 * background loaded from Resources for the current area. Init builds the background, sets the
 * friend icon spacing, initializes only the active mode's map with its friend icons, deactivates
 * the other map and shows the right one without a fade. isLoadFinish stays false until the
 * background textures report loaded, or turns true at once for the MOUSE area. The remaining
 * methods pass animation and fade requests to the background or the active map and look up stage
 * spheres by stage number.
 */
using UnityEngine;
using ShanghaiLib;

namespace Obnedor
{
    public class StageSelectMapManager : MonoBehaviour
    {
        /// <summary>
        /// 通常ステージ用の星図
        /// </summary>
        [SerializeField]
        private StageSelectMap normalStageMap;

        /// <summary>
        /// ハードステージ用の星図
        /// </summary>
        [SerializeField]
        private StageSelectMap hardStageMap;

        /// <summary>
        /// 星図の背景
        /// </summary>
        [SerializeField]
        private GameObject StarChartBG;

        /// <summary>
        /// 星座の背景画像
        /// </summary>
        private ConstellationBg constellationBg;

        /// <summary>
        /// Cache behind the commonManager property.
        /// </summary>
        private CommonManager _commonManager;

        /// <summary>
        /// アバターアイコン同士が重ならないようにするレベル
        /// </summary>
        [SerializeField]
        private float friendIconPositionRadious = 0.2f;

        /// <summary>
        /// False from Init until the background textures finish loading.
        /// </summary>
        public bool isLoadFinish { get; private set; }

        public bool isAreaClearAnimation
        {
            get
            {
                // Both getters return defaults, false and 1, until the background has been
                // created.
                if (constellationBg == null)
                {
                    return false;
                }
                return constellationBg.IsAreaClearAnimation;
            }
        }

        public float areaClearAnimationStartCaleraScale
        {
            get
            {
                if (constellationBg == null)
                {
                    return 1f;
                }
                return constellationBg.AreaClearAnimationStartCameraScale;
            }
        }

        /// <summary>
        /// The current stage sphere.
        /// </summary>
        public GameObject CurrentStageSphere
        {
            get
            {
                // Reads the mode on every access, so it follows mode switches.
                bool isHard = CommonManager.GetInstance().IsHard;
                return isHard ? hardStageMap.CurrentStageSphere : normalStageMap.CurrentStageSphere;
            }
        }

        private CommonManager commonManager
        {
            get
            {
                if (_commonManager == null)
                {
                    _commonManager = CommonManager.GetInstance();
                }
                return _commonManager;
            }
        }

        /// <summary>
        /// 初期化.
        /// </summary>
        public void Init(bool isHard, bool isAreaClear, bool isAllAreaClear)
        {
            isLoadFinish = false;
            InitConstellationBg(isAreaClear, isAllAreaClear);

            // Set before either map builds its friend icons.
            AvatarSpriteManager.SetRadious(friendIconPositionRadious);
            if (!isHard)
            {
                normalStageMap.Init();
                normalStageMap.MakeFriendIcons(false);
                hardStageMap.gameObject.SetActive(false);
            }
            else
            {
                hardStageMap.Init();
                hardStageMap.MakeFriendIcons(true);
                normalStageMap.gameObject.SetActive(false);
            }

            // No fade at start, so the chosen map appears at once.
            ChangeMap(isHard, false);
        }

        /// <summary>
        /// Inits the next constellation background animation.
        /// </summary>
        /// <param name="currentConstellationIndex">次のエリアへ行くときのカレントエリアの星座index.</param>
        public void InitNextConstellationBgAnimation(int currentConstellationIndex)
        {
            constellationBg.InitAnimation(currentConstellationIndex);
        }

        /// <summary>
        /// Playes the constellation background animation.
        /// </summary>
        /// <param name="currentConstellationIndex">Current constellation index.</param>
        public void PlayConstellationBgAnimation(int currentConstellationIndex)
        {
            constellationBg.PlayAnimation(currentConstellationIndex);
        }
        

        /// <summary>
        /// Sets the invisible border.
        /// </summary>
        /// <param name="constellationIndex">Constellation index.</param>
        /// <param name="isClearBoss">is clear boss. default = false</param>
        public void SetInvisibleBorder(int constellationIndex, bool isClearBoss = false)
        {
            constellationBg.SetInvisibleBorder(constellationIndex, isClearBoss);
        }

        /// <summary>
        /// 普通と特異を切り替える
        /// </summary>
        /// <param name="isHard">特異エリアならtrue</param>
        public void ChangeMap(bool isHard, bool isFade = true)
        {
            // The second argument is true for exactly one map: the normal map when isHard is
            // false, the hard map otherwise.
            normalStageMap.Fade(false, !isHard, isFade);
            hardStageMap.Fade(true, isHard, isFade);
        }
        

        void InitConstellationBg(bool isAreaClear, bool isAllAreaClear)
        {
            ShanghaiStatus shanghaiStatus = UserDataUtil.GetShanghaiStatus();
            bool isHard = CommonManager.GetInstance().IsHard;
            SELECTED_AREA selectedArea = isHard ? shanghaiStatus.CurrentAreaHard : shanghaiStatus.CurrentArea;

            // The prefab is named after the area enum member, as
            // "Prefabs/UI/StageSelect/bg/<area>_BG", and is created under StarChartBG.
            string constellationBgPath = string.Format("Prefabs/UI/StageSelect/bg/{0}_BG", selectedArea);
            constellationBg = ShanghaiTools.CreateFromResourcePrefabInParent(constellationBgPath, StarChartBG).GetComponent<ConstellationBg>();
            constellationBg.SetAreaClear(isAreaClear, isAllAreaClear);

            // The MOUSE area loads no textures, so loading counts as finished immediately.
            if (selectedArea != SELECTED_AREA.MOUSE)
            {
                int index = StageDataUtil.GetConstellationIndex(selectedArea);
                // Passes the constellation index plus one; the callback ends the loading wait.
                constellationBg.SetTextures(
                    index + 1, 
                    () => { isLoadFinish = true; }
                );
            }
            else
            {
                isLoadFinish = true;
            }


        }

        public void PlayAreaClearAnimation()
        {
            // Runs only when the background reports an area-clear animation, and always with index
            // 0.
            if (constellationBg.IsAreaClearAnimation)
            {
                constellationBg.InitAnimation(0);
                constellationBg.PlayAnimation(0);
            }
        }

        public void MapFadeOut()
        {
            StageSelectMap map = normalStageMap;

            // Picks the map for the current mode through the cached commonManager.
            if(commonManager.IsHard)
            {
                map = hardStageMap;
            }

            map.Fade(1f, 0f, 1.5f, 0f);
            
        }

        public void MapFadeIn()
        {
            StageSelectMap map = normalStageMap;

            if (commonManager.IsHard)
            {
                map = hardStageMap;
            }

            map.Fade(1f, 1.1f);

        }

        /// <summary>
        /// ステージを選択したときの処理.
        /// </summary>
        public void OnSelectStage()
        {
            CommonManager Commonmanager = CommonManager.GetInstance();
            StageSphereBase stageSphere = null;
            if (Commonmanager.IsHard)
            {
                // Indexes directly with the selected stage number, with none of the ContainsKey
                // checks that GetStageSphere does.
                stageSphere = this.hardStageMap.StageSphereList[Commonmanager.SelectStageData.StageNum];
            }
            else
            {
                stageSphere = this.normalStageMap.StageSphereList[Commonmanager.SelectStageData.StageNum];
            }

            stageSphere.OnSelectStage();
        }

        public StageSphereBase GetStageSphere(bool isHard, int stageNo)
        {
            var _sphereList = this.normalStageMap.StageSphereList;
            if (isHard) _sphereList = this.hardStageMap.StageSphereList;

            // Returns null for a null or empty list or an unknown stage number.
            if (_sphereList != null && _sphereList.Count > 0)
            {
                if (_sphereList.ContainsKey(stageNo))
                {
                    return _sphereList[stageNo];
                }
            }
            return null;
        }
    }

}
