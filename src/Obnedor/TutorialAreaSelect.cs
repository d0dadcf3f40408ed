/*
 * Area-select tutorial step. After the base class disables its colliders, it shows an explanation
 * popup. When that closes, a popup about returning to stage select opens.
 */
using UnityEngine;

namespace Obnedor
{
    public class TutorialAreaSelect : TutorialBase
    {
        protected override void Start()
        {
            base.Start();
            
            OpenAreaSelect();
        }

        void OpenAreaSelect()
        {
            SimplePopup popup = PopupUtil.CreatePopup<SimplePopup>(true, true);
            popup.Title = Localization.Get("tutorial_area_select_title");
            popup.Body = Localization.Get("tutorial_area_select_body");
            popup.OnCloseFinish = () =>
            {
                OpenGoToStageSelect();
            };
        }

        void OpenGoToStageSelect()
        {
            SimplePopup popup = PopupUtil.CreatePopup<SimplePopup>(true, true);
            popup.Title = Localization.Get("tutorial_return_stage_select_title");
            popup.Body = Localization.Get("tutorial_return_stage_select_body");
            // The Cleared tutorial is saved as finished only after the second popup closes;
            // leaving earlier records nothing.
            popup.OnCloseFinish = () =>
            {
                PlayerPrefsManager.SetFinishTutorial(PlayerPrefsManager.TutorialType.Cleared, isFinished: true);
            };
        }
    }
}
