/*
 * Stage-clear tutorial step. It saves the PlayStage tutorial as finished as soon as it starts,
 * before its explanation popup appears.
 */
using UnityEngine;

namespace Obnedor
{
    public class TutorialStageClear : TutorialBase
    {
        protected override void Start()
        {
            base.Start();
            PlayerPrefsManager.SetFinishTutorial(PlayerPrefsManager.TutorialType.PlayStage, isFinished: true);
            OpenDescriptionPopup();
        }

        void OpenDescriptionPopup()
        {
            SimplePopup popup = PopupUtil.CreatePopup<SimplePopup>(true, true);
            popup.Title = Localization.Get("tutorial_stage_clear_title");
            popup.Body = Localization.Get("tutorial_stage_clear_body");
        }
    }
}
