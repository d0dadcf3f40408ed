/*
 * Restart popup for a time attack event. Continuing passes the stage data index, the tile count,
 * the event data and the time attack status for that tile count to the Speed_Shanghai scene. Its
 * reset override closes the popup and then calls OnContinueDataDeleteFinish once.
 */
using System;
using UnityEngine;

namespace Obnedor
{
    public class ConfirmRestartTimeAttackPopup : ConfirmRestartInfinityPopup
    {
        int stageDataIndex;
        int tilesNum;

        /// <summary>
        /// param must be an int[] holding the stage data index first and the tile count second.
        /// </summary>
        public override void Init(SceneBase sceneManager, Event2Data eventData, object param)
        {
            base.Init(sceneManager, eventData, param);
            int[] paramInt = param as int[];
            stageDataIndex = paramInt[0];
            tilesNum = paramInt[1];
        }

        // 続きからプレイボタンイベントハンドラ
        public override void OnClickLeftButton()
        {
            if (isPushButton)
                return;

            commonManager.AddNextSceneParam(NextSceneParamKey.SpeedShanghaiStageDataIndex, stageDataIndex, true);
            commonManager.AddNextSceneParam(NextSceneParamKey.SpeedShanghaiStageDataTilesNum, tilesNum, true);

            commonManager.AddNextSceneParam(NextSceneParamKey.EventData, eventData, true);
            commonManager.AddNextSceneParam(NextSceneParamKey.EventStatus, dataManager.EventStatus.GetStatusTimeAttack(tilesNum), true);

            OnCloseFinish += () =>
            {
                sceneManager.SceneChange("Speed_Shanghai", true);
            };
            // base.OnClose here is the infinity popup's OnClose, which returns early while
            // isPushButton is set; this class's handlers do not set it.
            base.OnClose();
        }

        // はじめから削除処理
        protected override void OnClickDeleteButton()
        {
            if (isPushButton)
                return;

            SimpleTwoButtonPopup popup = PopupUtil.CreatePopup<SimpleTwoButtonPopup>(true, true);
            popup.Title = Localization.Get("popup_confirm_delete_continue_data_title");
            popup.Body = Localization.Get("popup_confirm_delete_timeattack_continue_data_body");
            popup.OnLeftButtonCloseFinish = () =>
            {
                SendEventStatusReset();
            };
            popup.OnCloseFinish = () =>
            {
                isPushButton = false;
            };
        }

        // 続きのデータが削除されたら呼ばれるイベントハンドラです
        public System.Action OnContinueDataDeleteFinish
        {
            get; set;
        }

        protected override void SendEventStatusReset()
        {
            OnCloseFinish += () =>
            {
                if (OnContinueDataDeleteFinish != null)
                {
                    OnContinueDataDeleteFinish();
                }
                // Clearing the handler after the call keeps a later close from running it again.
                OnContinueDataDeleteFinish = null;
            };

            base.OnClose();
        }
    }
}
