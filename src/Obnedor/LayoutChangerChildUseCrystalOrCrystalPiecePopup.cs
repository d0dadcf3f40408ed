/*
 * Resizes and rearranges a popup for the layout id it receives. The frame size and the title, body
 * and button positions are read from parallel serialized arrays indexed by that id, so the id must
 * be a valid index into all four. The checkbox is shown only for id 1.
 */
using UnityEngine;

namespace Obnedor
{
    public class LayoutChangerChildUseCrystalOrCrystalPiecePopup : LayoutChangerChildBase
    {
        [SerializeField]
        private UISprite background = null;
        [SerializeField]
        private UISprite frame = null;
        [SerializeField]
        private Transform title = null;
        [SerializeField]
        private Transform body = null;
        [SerializeField]
        private Transform buttons = null;
        [SerializeField]
        private GameObject checkbox = null;
        [SerializeField]
        private Vector2[] frameSize = null;
        [SerializeField]
        private Vector3[] titlePosition = null;
        [SerializeField]
        private Vector3[] bodyPosition = null;
        [SerializeField]
        private Vector3[] buttonsPosition = null;
    
        public override void ChangeSendId(int id)
        {
            // The background is kept 8 units smaller than the frame in each dimension. Example: a
            // 400×300 frame gives a 392×292 background.
            background.width = (int)(frameSize[id].x - 8);
            background.height = (int)(frameSize[id].y - 8);
            frame.width = (int)frameSize[id].x;
            frame.height = (int)frameSize[id].y;
            title.localPosition = titlePosition[id];
            body.localPosition = bodyPosition[id];
            buttons.localPosition = buttonsPosition[id];
            checkbox.SetActive((id == 1));
        }
    }
}
