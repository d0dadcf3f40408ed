/*
 * Final tutorial step. It chains four popups, each opened when the previous one finishes closing:
 * status, area level, crystal stamina, then the closing message.
 */
using UnityEngine;

namespace Obnedor
{
    public class TutorialFinish : TutorialBase
    {
        protected override void Start()
        {
            base.Start();
            OpenStatus();
        }
        void OpenStatus()
        {
            SimplePopup popup = PopupUtil.CreatePopup<SimplePopup>(true, true);
            popup.Title = Localization.Get("tutorial_status_title");
            popup.Body = Localization.Get("tutorial_status_body");
            popup.OnCloseFinish = () => 
            {
                OpenAreaLevel();
            };
        }

        void OpenAreaLevel()
        {
            SimplePopup popup = PopupUtil.CreatePopup<SimplePopup>(true, true);
            popup.Title = Localization.Get("tutorial_area_level_title");
            popup.Body = Localization.Get("tutorial_area_level_body");
            popup.OnCloseFinish = () =>
            {
                OpenCrystalStamina();
            };
        }

        void OpenCrystalStamina()
        {
            SimplePopup popup = PopupUtil.CreatePopup<SimplePopup>(true, true);
            popup.Title = Localization.Get("tutorial_crystal_stamina_title");
            popup.Body = Localization.Get("tutorial_crystal_stamina_body");
            popup.OnCloseFinish = () =>
            {
                // The Finish flag is saved just after the last popup is created, so it is recorded
                // even if that popup is never closed.
                OpenFinishTutorial();
                PlayerPrefsManager.SetFinishTutorial(PlayerPrefsManager.TutorialType.Finish, isFinished: true); 
            };
        }

        void OpenFinishTutorial()
        {
            SimplePopup popup = PopupUtil.CreatePopup<SimplePopup>(true, true);
            popup.Title = Localization.Get("tutorial_finish_title");
            popup.Body = Localization.Get("tutorial_finish_body");
        }
    }
}
