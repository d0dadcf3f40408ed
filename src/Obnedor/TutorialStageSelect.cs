/*
 * Stage-select tutorial step. After the base collider pass it opens one explanation popup, and
 * nothing is saved.
 */
using UnityEngine;

namespace Obnedor
{
    public class TutorialStageSelect : TutorialBase
    {
        protected override void Start()
        {
            base.Start();
            OpenDescriptionPopup();
        }

        void OpenDescriptionPopup()
        {
            SimplePopup popup = PopupUtil.CreatePopup<SimplePopup>(true, true);
            popup.Title = Localization.Get("tutorial_stage_select_title");
            popup.Body = Localization.Get("tutorial_stage_select_body");
        }
    }
}
