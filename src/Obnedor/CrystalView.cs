/*
 * A crystal count display with the same widening frame as the piece view, but it resizes on every
 * update. The baseline frame width and collider box are recorded on the first resize, whenever the
 * stored width is still 0. The plus button click calls OnClickPlusButtonEvent.
 */
using System;
using UnityEngine;

namespace Obnedor
{
    public class CrystalView : MonoBehaviour
    {
        [SerializeField]
        UILabel crystalCountLabel;

        [SerializeField]
        int stretchWidthCrystalFrame;

        [SerializeField]
        BoxCollider buttonCollider;

        private int defaultCrystalFrameWidth;

        private Vector3 defaultColliderSize;

        private Vector3 defaultColliderCenter;


        public int CrystalCount
        {
            set
            {
                UpdateView(value);
            }
        }

        public Action OnClickPlusButtonEvent { get; set; }
        private void UpdateView(int crystalCount)
        {
            this.crystalCountLabel.text = crystalCount.ToString();

            //更新して桁数を調べる
            int strLength = crystalCount.ToString().Length;

            // Runs for every count, so one-digit counts also widen the frame by one step; for
            // example, default 100, stretch 10 and count 7 give 110.
            AdjustCristalFrameWidth(strLength);
        }

        private void AdjustCristalFrameWidth(int digit)
        {
            UISprite crystalFrameSprite = transform.FindChild("CristalFrame").GetComponent<UISprite>();

            //もし初期値ないなら
            if (this.defaultCrystalFrameWidth == 0)
            {
                // A zero width also marks the baselines as not yet recorded, so a frame that is
                // really 0 wide has them read again on each update.
                this.defaultCrystalFrameWidth = crystalFrameSprite.width;
                if (this.buttonCollider != null)
                {
                    this.defaultColliderSize = this.buttonCollider.size;
                    this.defaultColliderCenter = this.buttonCollider.center;
                }
            }

            //拡張する
            crystalFrameSprite.width = defaultCrystalFrameWidth + this.stretchWidthCrystalFrame * digit;

            // The collider changes only from two digits up; it grows one step less than the frame
            // and shifts its center by half that, which keeps its left edge in place.
            if (this.buttonCollider != null && digit >= 2)
            {
                //当たり判定も付随して拡張させる
                //拡張される幅は右側だけだから、半分しかチェンジしません。原点の座標もズレがちなのでこれもズラさないと、スプライト枠の右にまで
                float addCristalSize = stretchWidthCrystalFrame * (digit - 1);
                // Growth is applied to the collider's initial size and center, so repeated updates do not build up.
                this.buttonCollider.size = new Vector3(defaultColliderSize.x + addCristalSize, defaultColliderSize.y, defaultColliderSize.z);
                this.buttonCollider.center = new Vector3(defaultColliderCenter.x + (addCristalSize * 0.5f), defaultColliderCenter.y, defaultColliderCenter.z);
            }
        }

        private void OnClickPlusButton()
        {
            OnClickPlusButtonEvent();
        }
    }
}
