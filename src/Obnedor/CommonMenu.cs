/*
 * A popup menu with mute toggles for music and sound effects, a help link, and exit and close
 * buttons. Start matches the two button sprites to the current mute flags and turns the touch
 * effect manager's IsManual off while the menu is open. Each toggle flips the manager's mute flag
 * and redraws the sprite from the returned state. Closing scales the contents to zero, then
 * notifies the target set by SetCloseMessageTarget and destroys the menu. IsManual is set back on
 * only in a ShanghaiSceneManager scene where this menu is the only popup. Exit first forwards
 * OnClickExitButton to the current scene.
 */
using UnityEngine;
using Shanghai;

namespace Obnedor
{
    /// <summary>
    /// 共通メニュー表示クラス
    /// </summary>
    public class CommonMenu : MonoBehaviour
    {
        #region Fields

        /// <summary>
        /// ＢＧＭボタンのスプライト
        /// </summary>
        [SerializeField]
        UISprite bgmButtonSprite;

        /// <summary>
        /// ＳＥボタンのスプライト
        /// </summary>
        [SerializeField]
        UISprite seButtonSprite;

        /// <summary>
        /// メニュー閉じるメッセージ送信先
        /// </summary>
        GameObject closeMessageTarget;

        /// <summary>
        /// メニューコンテンツ
        /// </summary>
        [SerializeField]
        GameObject contents;

        /// <summary>
        /// 終了ボタン押下時に送信するメッセージ
        /// </summary>
        const string CLICK_EXIT_BUTTON_MESSAGE = "OnClickExitButton";

        #endregion

        /// <summary>
        /// 開始時の処理
        /// </summary>
        void Start()
        {
            UpdateView();
            CommonManager manager = CommonManager.GetInstance();
            TouchEffectManager touchEffect = manager.TouchEffectManager;
            touchEffect.IsManual = false;
        }

        /// <summary>
        /// 閉じるメッセージの送信先を設定
        /// </summary>
        /// <param name="target">送信先</param>
        public void SetCloseMessageTarget(GameObject target)
        {
            closeMessageTarget = target;
        }

        /// <summary>
        /// 表示の更新
        /// </summary>
        void UpdateView()
        {
            CommonManager managerCommon = CommonManager.GetInstance();

            BGMManager managerBGM = managerCommon.GetOptionManager<BGMManager>();
            SEManager managerSE = managerCommon.GetOptionManager<SEManager>();

            // The sprites show the enabled state, which is the opposite of each mute flag.
            SetBgmButtonSprite(!managerBGM.muteFlag);
            SetSeButtonSprite(!managerSE.muteFlag);
        }

        #region Button Ebent

        /// <summary>
        /// ＢＧＭボタン押下イベント
        /// </summary>
        void OnClickBGMButton()
        {
            bool isEnabled = ReverseBGM();
            SetBgmButtonSprite(isEnabled);
        }

        /// <summary>
        /// ＳＥボタン押下イベント
        /// </summary>
        void OnClickSEButton()
        {
            bool isEnabled = ReverseSE();
            SetSeButtonSprite(isEnabled);
        }

        /// <summary>
        /// 遊び方ボタン押下イベント
        /// </summary>
        void OnClickHowToButton()
        {
            CommonManager manager = CommonManager.GetInstance();
            // The help page opens directly when communication is off in the debug tool or an
            // inquiry code is already known; otherwise this click only requests the code and no
            // page opens.
            if (!Renvotor.DebugTool.IS_COMMUNICATION
                || !string.IsNullOrEmpty(manager.UserInquiryCode))
            {
                OpenWebPage.Help(manager.UserInquiryCode);
            }else
            {
                CommunicationUtil.SendUserInquirycode();
            }
        }

        /// <summary>
        /// 終了ボタン押下イベント
        /// </summary>
        void OnClickExitButton()
        {
            // The scene is notified before the close tween starts, so it sees the menu still open.
            SendClickExitButton();
            Close();
        }

        /// <summary>
        /// 閉じるボタン押下イベント
        /// </summary>
        void OnClickCloseButton()
        {
            Close();
        }

        #endregion

        #region Method

        /// <summary>
        /// ＢＧＭの状態を反転
        /// </summary>
        /// <returns>反転後のＢＧＭの状態</returns>
        bool ReverseBGM()
        {
            CommonManager manager = CommonManager.GetInstance();
            BGMManager manageBGM = manager.GetOptionManager<BGMManager>();
            manageBGM.muteFlag = !manageBGM.muteFlag;
            // Returns the new enabled state; for example, muteFlag false becomes true and false is
            // returned, so the button shows off.
            return !manageBGM.muteFlag;
        }

        /// <summary>
        /// ＳＥの状態を反転
        /// </summary>
        /// <returns>反転後のＳＥの状態</returns>
        bool ReverseSE()
        {
            CommonManager manager = CommonManager.GetInstance();
            SEManager manageSE = manager.GetOptionManager<SEManager>();
            manageSE.muteFlag = !manageSE.muteFlag;
            return !manageSE.muteFlag;
        }

        /// <summary>
        /// ＢＧＭボタンスプライト設定
        /// </summary>
        /// <param name="isEnabled">有効</param>
        void SetBgmButtonSprite(bool isEnabled)
        {
            bgmButtonSprite.spriteName = isEnabled ? "common_menu_bgm" : "common_menu_bgm_off";
        }

        /// <summary>
        /// ＳＥボタンスプライト設定
        /// </summary>
        /// <param name="isEnabled">有効</param>
        void SetSeButtonSprite(bool isEnabled)
        {
            seButtonSprite.spriteName = isEnabled ? "common_menu_se" : "common_menu_se_off";
        }

        /// <summary>
        /// 終了ボタン押下を現在シーンに通知
        /// </summary>
        void SendClickExitButton()
        {
            // With no scene found nothing is sent; the scene message uses SendMessage's default
            // option, which logs an error if no component handles it.
            SceneBase sceneBase = ShanghaiTools.FindObject<SceneBase>();
            if (sceneBase != null)
            {
                sceneBase.SendMessage(CLICK_EXIT_BUTTON_MESSAGE);
            }
        }

        /// <summary>
        /// 閉じる処理
        /// </summary>
        void Close()
        {
            // Shrinks the contents to zero over 0.1 seconds; the target is notified and the menu
            // destroyed only when the tween finishes.
            TweenScale tweenScale = TweenScale.Begin(contents, 0.1f, Vector3.zero);
            EventDelegate.Add(tweenScale.onFinished, () =>
            {
                if (closeMessageTarget != null)
                {
                    // DontRequireReceiver lets the target ignore the message without an error.
                    closeMessageTarget.SendMessage("OnCommonMenuClose", SendMessageOptions.DontRequireReceiver);
                }
                Destroy(gameObject);
            });
            //メニューを閉じる時にタッチエフェクトの実行許可を復帰させる
            SceneBase sceneBase = ShanghaiTools.FindObject<SceneBase>();
            // This runs right away, not after the tween, so this menu is still a child of the
            // popup root when the children are counted.
            if (sceneBase is ShanghaiSceneManager)
            {
                //まだ他に呼んでいないポップがないか確認
                if (CommonManager.GetInstance().popupRoot.transform.childCount == 1)
                {
                    //タッチエフェクト全般を再開させる
                    CommonManager managerCommon = CommonManager.GetInstance();
                    TouchEffectManager touchEffect = managerCommon.TouchEffectManager;
                    touchEffect.IsManual = true;
                }
            }
        }

        #endregion
    }
}
