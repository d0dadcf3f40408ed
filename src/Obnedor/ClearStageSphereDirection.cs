/*
 * Plays the animation shown when a stage is cleared: a copy sphere fades out over the cleared
 * sphere, the connecting line lights up, and the next sphere replaces its own copy. Set From, To
 * and Line, then call Init before Play, because Init builds both copies and wires the callbacks.
 * Play shows the copies for one second, then hides the From copy and starts From's rank animation.
 * From's animation-finish callback lights the line. The line's finish callback swaps in To, plays
 * its arrival effect, and calls OnFinish 0.8 seconds later.
 */
using System.Collections;
using UnityEngine;
using System;

namespace Obnedor
{
    public class ClearStageSphereDirection : MonoBehaviour
    {
        private StageSphereBase beforeFrom;
        private StageSphereBase beforeTo;

        public ClearStageSphere From { get; set; }
        public StageSphereBase To { get; set; }
        public StageLine Line { get; set; }
        public Action OnFinish { get; set; }

        public void Init()
        {
            SetFromSphere();
            SetToSphere();
            SetLine();
        }

        /// <summary>
        /// Use this only after Init, which creates beforeTo. The alpha goes to the sprite on its
        /// child named "SphereSprite".
        /// </summary>
        public void SetBeforeToSphereAlpha(float alpha)
        {
            UISprite sprite = beforeTo.transform.FindChild("SphereSprite").GetComponent<UISprite>();
            sprite.alpha = alpha;
        }

        public void Play()
        {
            StartCoroutine(ShowCurrentToClear());
        }

        private void SetFromSphere()
        {
            if (From is ClearStageSphere)
            {
                // The copy keeps From's position and stage data. It fades from opaque to
                // transparent while From fades in.
                beforeFrom = StageDataUtil.CreateStageSphere("CurrentStageSphere", this.gameObject, null) as CurrentStageSphere;
            }
            beforeFrom.transform.position = From.transform.position;
            beforeFrom.transform.localScale = Vector3.one;
            beforeFrom.StageData = From.StageData;

            From.InitAnim();

            TweenAlpha a = From.gameObject.AddComponent<TweenAlpha>();
            a.from = 0;
            a.to = 1;

            a = beforeFrom.gameObject.AddComponent<TweenAlpha>();
            a.from = 1;
            a.to = 0;
            From.OnFinishAnim = delegate () { Line.PlayLightAnim(); };
        }

        private void SetToSphere()
        {
            // The copy shown before arrival depends on To's kind: a current sphere is preceded by
            // a deactive sphere, and a boss sphere by another boss sphere.
            if (To is CurrentStageSphere)
            {
                beforeTo = StageDataUtil.CreateStageSphere("DeactiveStageSphere", this.gameObject, null) as DeactiveStageSphere;
            }
            if (To is BossStageSphere)
            {
                beforeTo = StageDataUtil.CreateStageSphere("BossStageSphere", this.gameObject, null) as BossStageSphere;
            }

            beforeTo.transform.position = To.transform.position;
            beforeTo.transform.localScale = Vector3.one;
            beforeTo.StageData = To.StageData;
        }

        private void SetLine()
        {
            Line.InitAnim();
            // Runs when the line animation ends. To becomes visible in place of its copy and plays
            // its arrival effect if it is a boss or current sphere.
            Line.OnFinishAnimation = new Action(() => {
                To.gameObject.SetActive(true);
                beforeTo.gameObject.SetActive(false);
                if (To is BossStageSphere)
                {
                    ((BossStageSphere)To).PlayArrivalEffect();
                }
                if (To is CurrentStageSphere)
                {
                    ((CurrentStageSphere)To).PlayArrivalEffect();
                }
                StartCoroutine(WaitFinishDirection());
            });
        }

        private IEnumerator ShowCurrentToClear()
        {
            // To stays hidden until the line finishes, so only its copy is visible during the
            // first part of the animation.
            To.gameObject.SetActive(false);
            beforeFrom.gameObject.SetActive(true);
            beforeTo.gameObject.SetActive(true);
            yield return new WaitForSeconds(1);
            FinishCurrentToClear();
        }

        private void FinishCurrentToClear()
        {
            // After the one-second wait the From copy is hidden, leaving the faded-in From, and
            // its rank animation begins.
            beforeFrom.gameObject.SetActive(false);
            From.PlayRankAnim();
        }

        private IEnumerator WaitFinishDirection()
        {
            yield return new WaitForSeconds(0.8f);
            if (OnFinish != null) OnFinish();
        }
    }
}
