/*
 * Shows stamina as a row of heart icons and plays their consume effect from the end of the row.
 * Setting StaminaCount turns on the first count icons and hooks each one's finish callback to
 * FinishAnimationEvent. The transform getters and the play helpers all walk backwards from index
 * StaminaCount - 1, so the most recent hearts are used first. isPlaying reports whether any icon
 * is still animating.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Obnedor
{
    public class ConsumeStaminaView : UIBase
    {
        [SerializeField]
        private ConsumeStaminaEffect[] staminaIconArray;

        private int staminaCount;

        public Transform GetHeartTransform()
        {
            // With StaminaCount 0 the index stays 0, so the first icon is still returned.
            int index = 0;
            if (StaminaCount > 0)
            {
                index = StaminaCount - 1;
            }
            return staminaIconArray[index].transform;
        }

        public List<Transform> GetHeartTransforms(int count)
        {
            var list = new List<Transform>();
            int index = 0;
            if (StaminaCount > 0)
            {
                index = StaminaCount - 1;
            }

            // Walks down from the last lit icon for up to count entries; for example, StaminaCount
            // 5 and count 3 give icons 4, 3 and 2, and the list is shorter when fewer remain.
            for (int i = index; count > 0 && i >= 0; i--, count--)
            {
                list.Add(staminaIconArray[i].transform);
            }
            return list;
        }

        public int StaminaCount
        {
            get
            {
                return staminaCount;
            }
            set
            {
                staminaCount = value;
                UpdateView();
            }
        }

        public Action FinishAnimationEvent { get; set; }

        /// <summary>
        /// ビューの更新
        /// </summary>
        private void UpdateView()
        {
            for (int i = 0; i < staminaIconArray.Length; i++)
            {
                // Icons past the count are left as they are, not turned off.
                if (this.StaminaCount <= i)
                {
                    break;
                }

                staminaIconArray[i].IsActive = true;
                // Each icon's finish goes to this view's listener, so when several icons animate,
                // the listener fires once per icon.
                staminaIconArray[i].FinishAnimationEvent = delegate()
                {
                    if (FinishAnimationEvent != null)
                    {
                        FinishAnimationEvent();
                    }
                };
            }
        }

        /// <summary>
        /// アニメーション開始
        /// </summary>
        public void PlayAnimation(int count = 1)
        {
            // i holds the starting count, so i - count is the number of icons already played; for
            // example, StaminaCount 4 and count 2 play icons 3 then 2, stopping early when the
            // index would drop below 0.
            for (int i = count; count >= 1 && StaminaCount - 1 - (i - count) >= 0; count--)
            {
                staminaIconArray[StaminaCount - 1 - (i - count)].PlayAnimation();
            }
        }

        /// <summary>
        /// アニメーション対象のアイコンを取得
        /// </summary>
        public List<ConsumeStaminaEffect> GetPlayAnimations(int count = 1)
        {
            var list = new List<ConsumeStaminaEffect>();
            // The same selection as PlayAnimation, returned instead of played.
            for (int i = count; count >= 1 && StaminaCount - 1 - (i - count) >= 0; count--)
            {
                list.Add(staminaIconArray[StaminaCount - 1 - (i - count)]);
            }
            return list;
        }

        /// <summary>
        /// アニメーション再生終了時のコールバック
        /// </summary>
        private void OnFinishAnimation()
        {
            if (FinishAnimationEvent != null)
            {
                FinishAnimationEvent();
            }
        }

        public bool isPlaying
        {
            get
            {
                // Zero stamina is reported as not playing without checking the icons.
                if (StaminaCount == 0)
                {
                    return false;
                }

                foreach (var icon in staminaIconArray)
                {
                    if (icon.isPlaying)
                    {
                        return true;
                    }
                }

                return false;
            }
        }
    }
}
