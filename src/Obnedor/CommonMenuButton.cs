/*
 * Opens the common menu popup on click. The current scene and the stage select manager are looked
 * up and cached. The menu is refused while the scene reports that menus cannot be shown or while
 * stage select is still initializing. Otherwise the target gets OnCommonMenuOpen, a CommonMenu is
 * created from a resource prefab under the popup root, and the same target is passed to it so it
 * also receives the close notice.
 */
using UnityEngine;
using Shanghai;

namespace Obnedor
{
    /// <summary>
    /// 共通メニュー開くボタンクラス
    /// </summary>
    public class CommonMenuButton : MonoBehaviour
    {
        #region Const Field

        /// <summary>
        /// プレハブファイルのパス
        /// </summary>
        const string PREFAB_PATH = "Prefabs/UI/ViewParts/CommonMenu";

        #endregion

        #region Fields

        /// <summary>
        /// イベント通知対象
        /// </summary>
        [SerializeField]
        GameObject target;

        /// <summary>
        /// 現在シーン
        /// </summary>
        protected ShanghaiSceneBase sceneBase;

        /// <summary>
        /// ステージセレクトシーンマネージャー
        /// </summary>
        protected StageSelectVer2SceneManager stageSelectScene;

        #endregion

        /// <summary>
        /// 押下イベント
        /// </summary>
		protected virtual void OnClickButton()
        {
            // Virtual so subclasses can change what a click does.
            OpenMenu();
        }

        /// <summary>
        /// メニューを開く
        /// </summary>
        void OpenMenu()
        {
            // Cached after the first successful lookup; while none is found, every click searches
            // again.
            if (sceneBase == null)
            {
                sceneBase = ShanghaiTools.FindObject<ShanghaiSceneBase>();
            }

            // メニューを表示できない状態なら開かない
            if (sceneBase != null && !sceneBase.IsShowPossibleMenu)
            {
                return;
            }

            if (stageSelectScene == null)
            {
                stageSelectScene = ShanghaiTools.FindObject<StageSelectVer2SceneManager>();
            }

            // 簡単な対処ですがイニシャライズ中はステージセレクトシーンのオブジェクトのToggleColliderを切っているので
            // メニューを展開しないことでバグを防ぎます。
            if (stageSelectScene != null && stageSelectScene.isInitFinish == false)
            {
                return;
            }

            // イベント通知
            if (target != null)
            {
                target.SendMessage("OnCommonMenuOpen", SendMessageOptions.DontRequireReceiver);
            }

            CommonManager manager = CommonManager.GetInstance();
            CommonMenu obj = ShanghaiTools.CreateFromResourcePrefabInParent<CommonMenu>(PREFAB_PATH, manager.popupRoot.gameObject);
            // Pairs the open and close notices on the same target; a null target means neither is
            // sent.
            obj.SetCloseMessageTarget(target);
        }
    }
}
