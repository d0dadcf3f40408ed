/*
 * A two-state lever that switches the 3D background option. Start reads the saved option and moves
 * the lever to match it; each click flips the value, writes it back to OptionManager, and plays
 * the lever tween forward for on or in reverse for off.
 */
using UnityEngine;

namespace Obnedor
{
    /// <summary>
    /// 背景切り替えボタン
    /// </summary>
    public class ChangeBackgroundButton : MonoBehaviour
    {
        #region フィールド

        /// <summary>
        /// オンオフの移動するTween
        /// </summary>
        [SerializeField]
        private TweenPosition enable3dButtonTween;

        /// <summary>
        /// 3dビューを有効にするか
        /// </summary>
        private bool isEnable3d;

        #endregion


        #region メソッド

        private void Start()
        {
            isEnable3d = OptionManager.Instance.Is3dView;
            SetEnable3d(isEnable3d);
        }

        private void OnClickChangeBackgroundButton()
        {
            SetEnable3d(!isEnable3d);
        }

        private void SetEnable3d(bool enable)
        {
            isEnable3d = enable;
            OptionManager.Instance.Is3dView = isEnable3d;

            // ボタンのレバー移動
            enable3dButtonTween.enabled = true;
            enable3dButtonTween.Play(isEnable3d);
        }

        #endregion
    }
}
