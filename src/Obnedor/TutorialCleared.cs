/*
 * Cleared-screen tutorial step. After the base collider pass it shows the inspector-assigned arrow
 * and opens one explanation popup. Nothing is saved when the popup closes.
 */
using UnityEngine;

namespace Obnedor
{
    public class TutorialCleared : TutorialBase
    {
        [SerializeField]
        GameObject arrow = default;

        protected override void Start()
        {
            base.Start();

            arrow.SetActive(true);
            OpenDescriptionPopup();
        }

        void OpenDescriptionPopup()
        {
            SimplePopup popup = PopupUtil.CreatePopup<SimplePopup>(true, true);
            popup.Title = Localization.Get("tutorial_cleared_title");
            popup.Body = Localization.Get("tutorial_cleared_body");
        }
    }
}
