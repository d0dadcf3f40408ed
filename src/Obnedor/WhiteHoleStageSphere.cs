/*
 * Node that leads from the current area to the next one. Its click first checks that moving on is
 * allowed, then applies the same fade and scene-ready checks as the base click. It then either
 * reports that this is already the latest area or stores the next area in the status and reloads
 * the stage-select scene.
 */
using ShanghaiLib;
using UnityEngine;

namespace Obnedor
{

    public class WhiteHoleStageSphere : StageSphereBase
    {
        protected override void OnClick()
        {
            Debug.Log("OnClick");
            // The enable check runs before the map and scene checks.
            if (!CheckEnable())
                return;

            var map = NGUITools.FindInParents<StageSelectMap>(this.gameObject);
            if (!map.IsFade && sceneManager.isInitFinish)
            {
                ShanghaiStatus shanghaiStatus = UserDataUtil.GetShanghaiStatus();
                bool isHard = CommonManager.GetInstance().IsHard;
                SELECTED_AREA currentArea = isHard ? shanghaiStatus.CurrentAreaHard : shanghaiStatus.CurrentArea;
                SELECTED_AREA latestArea = StageDataUtil.GetLatestArea();

                if (currentArea == latestArea)
                {
                    OpenLatestAreaPopup();
                }
                else
                {
                    GoToNextArea(currentArea, shanghaiStatus, isHard);
                }
            }
        }

        private bool CheckEnable()
        {
            bool result = false;
            ShanghaiStatus shanghaiStatus = UserDataUtil.GetShanghaiStatus();
            bool isFinishTut = PlayerPrefsManager.IsFinishTutorial(PlayerPrefsManager.TutorialType.PlayStage);
            var commonManager = CommonManager.GetInstance();

            if (commonManager.IsHard)
            {
                var dataManager = UserDataUtil.GetDataManager();
                // In hard mode the node works only when there is no current hard stage, marked by
                // -1.
                var inNoStageValue = dataManager.CurrentHardStage == -1;
                if (inNoStageValue)
                {
                    result = true;
                }
            }
            else
            {
                var currentConstellationIndex = StageDataUtil.GetConstellationIndex(shanghaiStatus.CurrentArea);
                var isHard = commonManager.IsHard;
                // This branch runs only outside hard mode, so CalcAreaOpenCounter is the one used.
                var maxOpenCountConstellationIndex = isHard
                    ? StageDataUtil.CalcHardAreaOpenCounter(shanghaiStatus)
                    : StageDataUtil.CalcAreaOpenCounter(shanghaiStatus);
                // E.g. index 2 with an open count of 3 enables the node; index 3 does not. The
                // PlayStage tutorial must also be finished.
                var isMaxOpenCount = currentConstellationIndex < maxOpenCountConstellationIndex;
                if (isFinishTut && isMaxOpenCount)
                {
                    result = true;
                }
            }

            Debug.Log("result = " + result);
            return result;
        }

        private void DisableCollider()
        {
            var obj = transform.FindChild("SphereSprite");
            var col = obj.GetComponent<Collider>();
            col.enabled = false;
        }

        /// <summary>
        /// エリアの解放
        /// </summary>
        /// <param name="currentArea"></param>
        /// <param name="ss"></param>
        /// <param name="isHard"></param>
        private void GoToNextArea(SELECTED_AREA currentArea, ShanghaiStatus ss, bool isHard)
        {
            SELECTED_AREA nextArea = currentArea;
            // nextArea starts as the current area and is advanced in place.
            bool isSucceed = StageDataUtil.TryGetNextArea(ref nextArea);
            if (isHard)
            {
                var maxOpenCount = StageDataUtil.CalcAreaOpenCounter(ss);
                var nextAreaIndex = StageDataUtil.GetConstellationIndex(nextArea);
                DeviceConsole.Log(maxOpenCount);
                DeviceConsole.Log(nextAreaIndex);
                // A hard-mode move needs the next area's index below the normal-mode open count;
                // e.g. count 2 and index 2 show the no-release popup and change nothing.
                if (maxOpenCount <= nextAreaIndex)
                {
                    var popup = PopupUtil.CreatePopup<SimplePopup>();
                    popup.Title = Localization.Get("popup_info_title");
                    popup.Body = Localization.Get("popup_no_release_area_body");
                    return;
                }
            }
            StageSelectVer2SceneManager sceneManager = ShanghaiTools.FindObject<StageSelectVer2SceneManager>();
            // The status is changed before the scene change, so the reloaded map manager reads the
            // new area for its background.
            ss.StageDataSync = false;
            if (isHard)
            {
                ss.CurrentAreaHard = nextArea;
            }
            else
            {
                ss.CurrentArea = nextArea;
            }

            sceneManager.SceneChange("StageSelectVer2");
        }

        /// <summary>
        /// 次のステージが開放済みエリアではないとき、ポップアップを生成するメソッド。
        /// </summary>
        private void OpenLatestAreaPopup()
        {
            // Only informs the player; no state changes.
            var popup = PopupUtil.CreatePopup<SimplePopup>();
            popup.Title = Localization.Get("popup_go_next_area_title");
            popup.Body = Localization.Get("popup_latest_area_popup_body");
        }
    }


}
