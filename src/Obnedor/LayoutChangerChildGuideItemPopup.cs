/*
 * Shows one of two guide objects based on the id sent: 0 shows guide1, 1 shows guide2, and any
 * other id hides both.
 */
using UnityEngine;

namespace Obnedor
{
    public class LayoutChangerChildGuideItemPopup : LayoutChangerChildBase
    {
        [SerializeField]
        private GameObject guide1 = null;

        [SerializeField]
        private GameObject guide2 = null;

        public override void ChangeSendId(int id)
        {
            guide1.SetActive(id == 0);
            guide2.SetActive(id == 1);
        }
    }
}
