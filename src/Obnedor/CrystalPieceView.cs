/*
 * Shows a crystal piece count in a frame that widens with the number of digits, and widens its
 * button collider with it. The first count assignment records the frame width and the collider
 * size and center as baselines, and later widths are always worked out from those baselines.
 * Widening happens only once the count has at least stretchFrameDigit digits; below that the frame
 * keeps whatever width it last had. A click goes to OnClickPlusButtonEvent when one is set.
 */
using System;
using UnityEngine;

namespace Obnedor
{
    public class CrystalPieceView : MonoBehaviour
    {

        //最大で何桁まで文字数が拡張されるのか
        [SerializeField]
        int stretchFrameDigit = 2;

        [SerializeField]
        UILabel crystalCountLabel;

        [SerializeField]
        int stretchWidthCrystalFrame;

        [SerializeField]
        BoxCollider buttonCollider;

        //初期サイズ
        private int defaultCrystalFrameWidth;

        //当たり判定の初期値
        private Vector3 defaultColliderSize;
        private Vector3 defaultColliderCenter;

        //初回処理済みにしておく
        bool isFinishInit = false;

        //ボタンの連打防止用フラグ
        bool isPushButton = false;

        public int CrystalPieceCount
        {
            set
            {
                UpdateView(value);
            }
        }

        public Action OnClickPlusButtonEvent { get; set; }
        private void UpdateView(int crystalCount)
        {
            // The baselines must be read before the first resize, otherwise a widened frame would
            // become the new default.
            if (isFinishInit == false)
            {
                //その前に初期値だけ強引に調べちゃる
                Init();
                this.isFinishInit = true;
            }

            this.crystalCountLabel.text = crystalCount.ToString();

            //更新して桁数を調べる
            int strLength = crystalCount.ToString().Length;

            //もし一定以上数値が拡張しているなら
            if (strLength >= this.stretchFrameDigit)
            {
                AdjustCristalFrameWidth(strLength);
            }
        }

        //ここで初期値を調べちゃる
        private void Init()
        {
            // Depends on a child named "CristalFrame" that carries a UISprite.
            UISprite crystalFrameSprite = transform.FindChild("CristalFrame").GetComponent<UISprite>();
            this.defaultCrystalFrameWidth = crystalFrameSprite.width;
            if (this.buttonCollider != null)
            {
                this.defaultColliderSize = this.buttonCollider.size;
                this.defaultColliderCenter = this.buttonCollider.center;
            }
        }

        private void AdjustCristalFrameWidth(int digit)
        {
            UISprite crystalFrameSprite = transform.FindChild("CristalFrame").GetComponent<UISprite>();

            //もし初期値ないなら
            if (this.defaultCrystalFrameWidth == 0)
            {
                // A fallback in case Init read a zero width.
                this.defaultCrystalFrameWidth = crystalFrameSprite.width;
            }

            //拡張する
            crystalFrameSprite.width = defaultCrystalFrameWidth + this.stretchWidthCrystalFrame * digit;

            // The collider changes only for two or more digits and grows one digit less than the
            // frame; for example, stretch 10 and 3 digits add 20 to its width.
            if (this.buttonCollider != null && digit >= 2)
            {
                //当たり判定も付随して拡張させる
                //拡張される幅は右側だけだから、半分しかチェンジしません。原点の座標もズレがちなのでこれもズラさないと、スプライト枠の右にまで
                float addCristalSize = stretchWidthCrystalFrame * (digit - 1);
                // The collider grows from its initial size, so repeated updates give the same result.
                this.buttonCollider.size = new Vector3(defaultColliderSize.x + addCristalSize, defaultColliderSize.y, defaultColliderSize.z);
                // Moving the center by half the growth widens the box to the right only, so its
                // left edge stays in place.
                this.buttonCollider.center = new Vector3(defaultColliderCenter.x + (addCristalSize * 0.5f), defaultColliderCenter.y, defaultColliderCenter.z);
            }
        }

        private void OnClickPlusButton()
        {
            if (OnClickPlusButtonEvent != null)
            {
                OnClickPlusButtonEvent();
            }
        }
    }
}
