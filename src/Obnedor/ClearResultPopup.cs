/*
 * Shows a clear result by counting up crystal pieces, then experience, then a level display, each
 * one starting when the one before reports it finished. Assigning ClearResult sets the targets and
 * starts this chain. The first close request while the chain is running skips every animation to
 * its end instead of closing. A later request closes the popup, and any request after that is
 * ignored.
 */
using UnityEngine;

namespace Obnedor
{
    public class ClearResultPopup : SimplePopup
    {
        [SerializeField]
        CountUpLabel crystalPieceCountUpLabel;
        [SerializeField]
        CountUpLabel experienceCountUpLabel;
        [SerializeField]
        ClearResultLevelDirection2 levelDirection;

        ClearResultData clearResult;
        public ClearResultData ClearResult
        {
            get
            {
                return clearResult;
            }
            set
            {
                clearResult = value;
                UpdateView();
            }
        }

        /// <summary>
        /// Set when the level display finishes or on skip; until then a close request skips instead
        /// of closing.
        /// </summary>
        bool isFinishDirection = false;
        /// <summary>
        /// Blocks a second close once the popup has started closing.
        /// </summary>
        bool isPushButton = false;

        void UpdateView()
        {
            crystalPieceCountUpLabel.MaxCount = ClearResult.CrystalPieceCount;
            experienceCountUpLabel.MaxCount = ClearResult.GetExperience;

            levelDirection.GetLevelPoint = ClearResult.GetExperience;
            levelDirection.Init();

            UIWidget_DepthController.SetRootDepth(gameObject);
            PlayCrystalPieceAnimation();
        }

        void PlayCrystalPieceAnimation()
        {
            crystalPieceCountUpLabel.PlayAnimation();
            crystalPieceCountUpLabel.FinishCountUpEvent = () =>
            {
                PlayExperienceAnimation();
            };
        }

        void PlayExperienceAnimation()
        {
            experienceCountUpLabel.PlayAnimation();

            experienceCountUpLabel.FinishCountUpEvent = () =>
            {
                PlayLevelAnimation();
            };
        }

        void PlayLevelAnimation()
        {
            levelDirection.PlayRootTweenAnimation();

            levelDirection.FinishCountUpEvent = () =>
            {
                isFinishDirection = true;
            };
        }

        void OnSkipDirection()
        {
            crystalPieceCountUpLabel.Skip();
            experienceCountUpLabel.Skip();
            levelDirection.Skip();
            isFinishDirection = true;
        }

        public override void OnClose()
        {
            if (isPushButton)
            {
                return;
            }

            if (!isFinishDirection)
            {
                OnSkipDirection();
                return;
            }

            isPushButton = true;

            base.OnClose();
        }

        void OpenTradePopup()
        {
            // Closes this popup through the base close only after the trade popup has finished
            // closing, which bypasses the checks in this class's OnClose.
            TradePopup popup = PopupUtil.CreatePopup<TradePopup>(true, true);
            popup.OnCloseFinish = () =>
            {
                base.OnClose();
            };
        }
    }
}
