/*
 * Survival variant of the reveal that shows tiles depth by depth. Each tile fades in with a
 * reddish tint, and when the fade finishes, a color tween turns a tile white. jiwa_count counts
 * finished tiles. When a tile with a higher z appears, the coroutine waits until every earlier
 * tile is finished.
 */
using UnityEngine;
using System.Collections;

namespace Obnedor
{
    public class GameControllerSurvivalShowSeltaroView : GameControllerShowSeltaroView
    {
        [SerializeField]
        private AnimationCurve TileAnimation = null;		//	牌のタイトル用アニメーションカーブ

        public override IEnumerator Show(bool animation)
        {
            SkipCollider.SetActive(true);
            gameParameter.IsShowSeltaroSkip = false;

            if (animation)
            {
                int jiwa_count = 0;
                float time = 0.4f;

                int depthLevel = 0;
                int whichItem = 0;
                int itemCount = 0;

                yield return new WaitForSeconds(0.2f);
                foreach (SeltaroDisplayObject hdo in hdoList)
                {
                    // Each time a higher z than any seen so far appears, the coroutine waits for
                    // all tiles counted so far to finish.
                    if (hdo.seltaroObject.z > depthLevel)
                    {
                        depthLevel = hdo.seltaroObject.z;
                        time = 0.4f;

                        while (jiwa_count < itemCount)
                            yield return new WaitForFixedUpdate();
                    }

                    itemCount++;

                    if (!gameParameter.IsShowSeltaroSkip)
                    {
                        hdo.sprite.color = new Color(1f, 0.5f, 0.5f, 0);

                        var ta = TweenAlphaWithChildren.Begin(hdo.sprite.gameObject, time, 1.0f);
                        ta.from = 0.0f;
                        EventDelegate.Add(ta.onFinished, () =>
                        {
                            // The color tween goes to hdoList[whichItem]. whichItem advances once
                            // per finished fade.
                            var a = TweenColorWithChildren.Begin(hdoList[whichItem].gameObject, time, Color.white);
                            a.from = new Color(1f, 0.5f, 0.5f, 1f);
                            a.animationCurve = TileAnimation;
                            whichItem++;
                            EventDelegate.Add(a.onFinished, () => { jiwa_count++; }, true);
                        }, true);
                    }
                    else
                    {
                        // A skipped tile is counted as finished straight away, so the waits still
                        // end.
                        jiwa_count++;
                        hdo.alpha = 1.0f;
                        hdo.sprite.color = Color.white;
                    }

                }
                // The coroutine waits until every tile in the list has been counted.
                while (jiwa_count < hdoList.Count)
                    yield return 0;

            }
            else
            {
                hdoList.ForEach(delegate(SeltaroDisplayObject obj) { obj.alpha = 1.0f; });
            }

            gameParameter.IsSeltaroSelectable = true;
            gameParameter.IsRoundStarted = true;
            SkipCollider.SetActive(false);

            yield break;
        }
    }
}
