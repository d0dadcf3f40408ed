using UnityEngine;

namespace Obnedor
{
    /// <summary>
    /// スケール切り替えボタン
    /// </summary>
    public class ChangeScaleButton : MonoBehaviour
    {
        #region フィールド

        /// <summary>
        /// オンオフの移動するTween
        /// </summary>
        [SerializeField]
        private TweenPosition enableScaleButtonTween;

        /// <summary>
        /// スケールonoffを有効にするか
        /// </summary>
        private bool isEnableScale;

        #endregion


        #region メソッド

        private void Start()
        {
            // The saved seltaro scale option is applied at start so the lever matches it.
            isEnableScale = OptionManager.Instance.IsSeltaroScale;
            SetEnableScale(isEnableScale);
        }

        private void OnClickChangeBackgroundButton()
        {
            SetEnableScale(!isEnableScale);
        }

        private void SetEnableScale(bool enable)
        {
            isEnableScale = enable;
            OptionManager.Instance.IsSeltaroScale = isEnableScale;

            // ボタンのレバー移動
            enableScaleButtonTween.enabled = true;
            enableScaleButtonTween.Play(isEnableScale);
        }

        #endregion
    }
}
