/*
 * Offers to continue or restart an infinity-style event game for the event and scene given to
 * Init. Continuing sets the black hole mode and passes the event data and the infinity status as
 * next scene parameters. It then changes to the Unlimited_Shanghai scene after closing. Restarting
 * asks for confirmation, then sends a reset of the event status; on success it deletes the saved
 * continue data and closes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Obnedor
{
    public class ConfirmRestartInfinityPopup : ConfirmRestartPopup
    {
        /// <summary>
        /// Both fields are set only by Init, which must run before any button is used.
        /// </summary>
        protected SceneBase sceneManager;
        protected Event2Data eventData;

        // はじめから削除処理
        protected virtual void OnClickDeleteButton()
        {
            if (isPushButton)
                return;

            isPushButton = true;

            SimpleTwoButtonPopup popup = PopupUtil.CreatePopup<SimpleTwoButtonPopup>(true, true);
            popup.Title = Localization.Get("popup_confirm_delete_continue_data_title");
            popup.Body = Localization.Get("popup_confirm_delete_continue_data_body");
            popup.OnLeftButtonCloseFinish = () =>
            {
                SendEventStatusReset();
            };
            // Clearing isPushButton when the confirmation closes lets the buttons respond again.
            popup.OnCloseFinish = () =>
            {
                isPushButton = false;
            };
        }

        // 続きからプレイボタンイベントハンドラ
        public override void OnClickLeftButton()
        {
            if (isPushButton)
                return;
            isPushButton = true;

            commonManager.bhManager.BlackHole = 2;
            commonManager.AddNextSceneParam(NextSceneParamKey.EventData, eventData, true);
            commonManager.AddNextSceneParam(NextSceneParamKey.EventStatus, dataManager.EventStatus.GetStatusInfinity(), true);

            // The handler is added with += so close handlers already attached still run.
            OnCloseFinish += () =>
            {
                sceneManager.SceneChange("Unlimited_Shanghai", true);
            };

            // base.OnClose is used because this class's OnClose ignores the call once isPushButton
            // is set.
            base.OnClose();
        }

        // Bhポップアップを閉じるボタン
        public override void OnClose()
        {
            if (isPushButton)
                return;
            base.OnClose();
        }

        // 進行状態リセット Api投稿
        protected virtual void SendEventStatusReset()
        {
            var api_param = new Dictionary<string, object>()
            {
                { "id", eventData.id },
                { "type", eventData.type },
                { "reset_wait_countdown", 1 },
                { "is_playing", 0 }
            };

            // On success, the continue file and its in-memory copy are cleared before the popup
            // closes.
            dataManager.SendEvent2Status(
            "set",
            CommunicationUtil.CreateParam(api_param),
            () =>
            {
                // リセットしたらデータ削除
                dataManager.DeleteContinueBHFile();
                dataManager.ContinueBHJson = null;
                base.OnClose();
            },
            (code) =>
            {
                // On failure the popup stays open, showing the error code, and takes taps again.
                isPushButton = false;
                var popup = PopupUtil.CreatePopup<SimplePopup>(true, true);
                popup.Title = Localization.Get("popup_get_product_error_title");
                popup.Body = Localization.Get("error_code") + " : " + code.code;
            },
            true);
        }

        public virtual void Init(SceneBase sceneManager, Event2Data eventData, object param = null)
        {
            this.sceneManager = sceneManager;
            this.eventData = eventData;

            // 翻訳
            PopupUtil.CallOnLocalize(gameObject);
        }
    }
}
