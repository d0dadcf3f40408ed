/*
 * Drives one progress bar from a delegate that the caller supplies. Each OnUpdate polls
 * onUpdateProgress, writes the returned fraction to the slider and keeps it in prevValue. Once the
 * delegate reports 1 or more it is cleared, so polling stops and the bar keeps its last value. The
 * two label methods switch the message between the localized "update" and "loading" strings.
 */
using UnityEngine;

namespace Obnedor
{
    public class AssetBundleDownloadProgress : UIBase
    {
        [SerializeField]
        private UISlider progressBar;

        [SerializeField]
        private UILabel messageLabel;


        /// <summary>
        /// バーの更新を行うデリゲート。戻り値が 1 になると自動で破棄されます
        /// </summary>
        public OnUpdateProgress onUpdateProgress;
        /// <summary>
        /// The last value read from the delegate; it still holds the final value after the delegate
        /// has been dropped.
        /// </summary>
        public float prevValue { get; private set; }

        public override void OnUpdate()
        {
            Update();
        }

        private void Update()
        {
            if (onUpdateProgress != null)
            {
                float value = onUpdateProgress();

                progressBar.value = value;
                prevValue = value;

                // Any value of 1.0 or more ends polling; for example, returning 1.2 sets the bar
                // once and then drops the delegate.
                if (value >= 1.0f)
                {
                    onUpdateProgress = null;
                }
            }
        }

        /// <summary>
        /// 「ダウンロード中」の表示に切り替えます
        /// </summary>
        public void SetLabelDonwloading()
        {
            messageLabel.text = Localization.Get("update");
        }

        /// <summary>
        /// 「読み込み中」の表示に切り替えます
        /// </summary>
        public void SetLabelLoading()
        {
            messageLabel.text = Localization.Get("loading");
        }

        /// <summary>
        /// 進捗を返すデリゲート
        /// </summary>
        public delegate float OnUpdateProgress();
    }
}
