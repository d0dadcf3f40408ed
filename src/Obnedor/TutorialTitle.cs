/*
 * Title tutorial step. It asks through a two-button popup whether to run the tutorial. Finishing
 * its close calls SetAllFinishTutorial.
 */
using UnityEngine;

namespace Obnedor
{
    public class TutorialTitle : TutorialBase
    {
        protected override void Start()
        {
            base.Start();

            OpenExecTutorial();
        }
        void OpenExecTutorial()
        {
            SimpleTwoButtonPopup popup = PopupUtil.CreatePopup<SimpleTwoButtonPopup>(true, true);
            popup.Title = Localization.Get("tutorial_start_title");
            popup.Body = Localization.Get("tutorial_start_body");
            // After the left button closes the popup, a description popup opens. When that one
            // closes, the Title tutorial is saved as finished.
            popup.OnLeftButtonCloseFinish = () =>
            {
                OpenDescriptionPopup();
            };

            popup.OnCloseFinish = () =>
            {
                PlayerPrefsManager.SetAllFinishTutorial(isFinish: true);
            };
        }
        void OpenDescriptionPopup()
        {
            SimplePopup popup = PopupUtil.CreatePopup<SimplePopup>(true, true);
            popup.Title = Localization.Get("tutorial_title_title");
            popup.Body = Localization.Get("tutorial_title_body");
            popup.OnCloseFinish = () =>
            {
                PlayerPrefsManager.SetFinishTutorial(PlayerPrefsManager.TutorialType.Title, isFinished: true);
            };
        }
    }
}
