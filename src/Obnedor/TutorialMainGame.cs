/*
 * Main-game tutorial step. After the base collider pass it opens one explanation popup, and
 * nothing is saved.
 */
using UnityEngine;

namespace Obnedor
{
    public class TutorialMainGame : TutorialBase
    {
        protected override void Start()
        {
            base.Start();
            OpenDescriptionPopup();
        }

        void OpenDescriptionPopup()
        {
            SimplePopup popup = PopupUtil.CreatePopup<SimplePopup>(true, true);
            popup.Title = Localization.Get("tutorial_main_game_title");
            popup.Body = Localization.Get("tutorial_main_game_body");
        }
    }
}
