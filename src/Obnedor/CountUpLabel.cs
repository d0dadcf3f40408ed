/*
 * Counts a number up from 0 to MaxCount on one or both serialized labels, easing out along a
 * quarter sine wave. PlayAnimation only enables the object's alpha tween, and FinishAnimation only
 * starts the count. The count runs as a coroutine started by name, so Skip can stop it, jump to
 * the final value and remove the tween. Both the normal end and Skip write MaxCount and then raise
 * FinishCountUpEvent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Obnedor
{
    public class CountUpLabel : MonoBehaviour
    {
        [SerializeField]
        private UILabel countUpLabel;
        [SerializeField]
        private UICustomFontLabel countUpCustomLabel;
        /// <summary>
        /// Degrees added per second, so the count lasts 90 / addDegree seconds. For example, 45
        /// gives 2 s. A value of 0 or below never reaches 90, so the loop then runs until Skip
        /// stops it.
        /// </summary>
        [SerializeField]
        private float addDegree;

        public int MaxCount { get; set; }
        public Action FinishCountUpEvent { get; set; }

        /// <summary>
        /// アルファアニメーション開始
        /// </summary>
        public void PlayAnimation()
        {
            // Requires a TweenAlpha on this object.
            var t = GetComponent<TweenAlpha>();
            t.enabled = true;
        }

        /// <summary>
        /// アルファアニメーション終了
        /// </summary>
        public void FinishAnimation()
        {
            StartCountUp();
        }

        /// <summary>
        /// カウントアップ開始時の処理
        /// </summary>
        public void StartCountUp()
        {
            // Started by name so that StopCoroutine("CountUp") in Skip can find it.
            StartCoroutine("CountUp");
        }

        /// <summary>
        /// カウントアップ時の処理
        /// </summary>
        /// <returns></returns>
        IEnumerator CountUp()
        {
            var theta = 0f;
            while(true)
            {
                theta += addDegree * Time.deltaTime;
                if (theta >= 90f)
                {
                    SetLabelText(MaxCount.ToString());
                    if(FinishCountUpEvent != null)
                    {
                        FinishCountUpEvent();
                    }
                    break;
                }
                // With MaxCount 1000, theta 30 gives sin 0.5, which shows 500. The cast truncates,
                // so MaxCount itself appears only through the final SetLabelText.
                var countUpValue = (int)(Mathf.Sin(theta * Mathf.Deg2Rad) * MaxCount);

                SetLabelText(countUpValue.ToString());
                // A zero wait resumes on a later frame, so the label updates at most once per
                // frame.
                yield return new WaitForSeconds(0f);
            }
        }

        /// <summary>
        /// 現時点のカウント値からカウント終了時までを一瞬で終了させます
        /// </summary>
        public void Skip()
        {
            var t = GetComponent<TweenAlpha>();
            if(t != null)
            {
                // Forces the label fully visible before the tween is removed, so it is not left
                // half faded.
                t.value = 1f;
                Destroy(t);
            }
            // Skip raises FinishCountUpEvent whether or not the count had started or already
            // finished.
            StopCoroutine("CountUp");
            SetLabelText(MaxCount.ToString());
            if(FinishCountUpEvent != null)
            {
                FinishCountUpEvent();
            }
        }

        private void SetLabelText(string text)
        {
            if(countUpLabel != null)
            {
                countUpLabel.text = text;
            }

            if(countUpCustomLabel != null)
            {
                countUpCustomLabel.text = text;
            }
        }
    }
}
