/*
 * Shows download progress through three readouts, each of them optional: overall percentage,
 * current file percentage and a free text file line. Each OnUpdate call polls whichever delegates
 * are set and pushes their values into the matching slider and label, skipping any widget left
 * unassigned. The delegates are never cleared here, so polling continues until the owner sets them
 * back to null.
 */
using UnityEngine;

namespace Obnedor
{
    public class AssetBundleDownloadProgress2 : UIBase
    {
        [SerializeField]
        private UISlider allProgressBar;

        [SerializeField]
        private UILabel allProgressLabel;

        [SerializeField]
        private UISlider currentFileProgressBar;

        [SerializeField]
        private UILabel currentFileProgressLabel;

        [SerializeField]
        private UILabel fileProgressLabel;

        [SerializeField]
        private UILabel messageLabel;

        /// <summary>
        /// Public so the owner can attach the cancel handler; this class does not use it itself.
        /// </summary>
        public SimpleButton cancelButton;

        /// <summary>
        /// 全体％を更新するデリゲート
        /// </summary>
        public OnFloatProgress onAllProgress;

        /// <summary>
        /// 個別ファイル％をを更新するデリゲート
        /// </summary>
        public OnFloatProgress onCurrentFileProgress;

        /// <summary>
        /// ファイル表示を更新するデリゲート
        /// </summary>
        public OnStringProgress onFileProgress;

        public override void OnUpdate()
        {
            Update();
        }

        private void Update()
        {
            if (onAllProgress != null)
            {
                float progress = onAllProgress();

                if (allProgressBar != null)
                {
                    allProgressBar.value = progress;
                }

                if (allProgressLabel != null)
                {
                    // "P2" formats a fraction as a percentage with two decimals in the current
                    // culture; for example, 0.4567 becomes 45.67 with a percent sign.
                    allProgressLabel.text = progress.ToString("P2");
                }
            }

            if (onCurrentFileProgress != null)
            {
                float progress = onCurrentFileProgress();

                if (currentFileProgressBar != null)
                {
                    currentFileProgressBar.value = progress;
                }

                if (currentFileProgressLabel != null)
                {
                    currentFileProgressLabel.text = progress.ToString("P2");
                }
            }

            if (onFileProgress != null)
            {
                // The text is shown as it is, so the delegate handles its own formatting.
                string text = onFileProgress();

                if (fileProgressLabel != null)
                {
                    fileProgressLabel.text = text;
                }
            }
        }

        /// <summary>
        /// Both delegate types take no arguments and are polled on every update.
        /// </summary>
        public delegate float OnFloatProgress();
        public delegate string OnStringProgress();
    }
}
