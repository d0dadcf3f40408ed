/*
 * Extends the five-star background with a sixth object that stands for the completed
 * constellation. SetAreaClear records whether an area or all areas were cleared. While either flag
 * is set, SetInvisibleBorder does nothing, and InitAnimation/PlayAnimation run a clear sequence
 * instead. In that sequence the stars and the completion object get tween settings copied from two
 * template objects, are held at their start, then all play; when the longest tween ends, only the
 * completion object stays visible. Without the flags it behaves like the base, except that saved
 * progress past this constellation swaps the stars for the pulsing completion object.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Argo Constellation.
/// </summary>
namespace Obnedor
{
public class ConstellationBgArgo : ConstellationBg
{
    /// <summary>
    /// Copied from the clear flags in SetAreaClear and cleared when the clear sequence ends. It
    /// backs IsAreaClearAnimation, whereas the private property below keeps reading the flags
    /// themselves.
    /// </summary>
    private bool isAnim;

    [SerializeField]
    private GameObject clearConstellation;

    [SerializeField]
    private GameObject animObj1;

    [SerializeField]
    private GameObject animObj2;

    [SerializeField]
    private float cameraScale = 1.0f;

    /// <summary>
    /// Filled by InitAnimation in the clear branch for PlayAnimation to start, and rebuilt on each
    /// such init.
    /// </summary>
    private List<UITweener> tweens = new List<UITweener>();

    public override bool IsAreaClearAnimation
    {
        get { return isAnim; }
    }

    public override float AreaClearAnimationStartCameraScale
    {
        get { return cameraScale; }
    }

    /// <summary>
    /// 達成演出アニメーションを行うか
    /// </summary>
    private bool isAreaClearAnimation
    {
        get { return isAreaClear || isAllAreaClear; }
    }

    // 達成したエリア(または星座)がある場合フラグを保存する
    public override void SetAreaClear(bool areaClear, bool allAreaClear)
    {
        base.SetAreaClear(areaClear, allAreaClear);
        isAnim = isAreaClearAnimation;
    }

    // 指定した値以下の星を光らせる
    public override void SetInvisibleBorder(int start, bool isStageEffect)
    {
        //アニメーション中はスルー
        if (isAreaClearAnimation)
        {
            return;
        }

        base.SetInvisibleBorder(start, isStageEffect);

        //星座を達成していたらシャンハイにする
        CommonManager cm = CommonManager.GetInstance();

        DataManager dm = cm.GetOptionManager<DataManager>();
        ShanghaiStatus status = dm.ShStatus;

        bool isClear = false;

        // The constellation index plus one is compared with saved progress. With 3 here, MaxArea 4
        // counts as cleared, and MaxArea 3 counts only with MaxStage 100 or more.
        int constAreaIndex = StageDataUtil.GetConstellationIndex(SELECTED_AREA.ARGO) + 1;
        int maxArea = status.MaxArea;
        int maxStage = status.MaxStage;
        // Hard mode reads its own progress fields.
        if (cm.IsHard)
        {
            maxArea = status.MaxAreaHard;
            maxStage = status.MaxStageHard;
        }

        if ((maxArea > constAreaIndex) || ((maxArea == constAreaIndex) && maxStage >= 100))
        {
            isClear = true;
        }

        if (isClear)
        {
            //一度オブジェクトを全て非表示に
            foreach (GameObject obj in constellations)
            {
                obj.SetActive(false);
            }

            //クリア用の星座を表示
            clearConstellation.SetActive(true);

            //アニメーション
            SetPossibleSelectTweenAlpha(clearConstellation.GetComponent<TweenAlpha>(), 5);

            TweenAlpha tween = clearConstellation.GetComponent<TweenAlpha>();
            if (tween)
            {
                tween.delay = 0f;
            }
        }
    }

    // アニメーションの初期化
    public override void InitAnimation(int index)
    {
        if (isAreaClearAnimation)
        {
            // 達成演出アニメーションの初期化

            tweens.Clear();

            // 星をスライド表示させるアニメーション初期化
            TweenAlpha tween = animObj1.GetComponent<TweenAlpha>();
            // Every star gets the same animObj1 timing, so they fade together, and each is
            // reactivated because an earlier clear may have hidden it.
            for (int num = 0; num < 5; num++)
            {
                if (tween)
                {
                    tweens.Add(CopyTweenAlpha(tween, constellations[num]));
                }
                constellations[num].SetActive(true);
            }
            tween = animObj2.GetComponent<TweenAlpha>();
            tweens.Add(CopyTweenAlpha(tween, clearConstellation));
            clearConstellation.SetActive(true);

            // tweens 再生の準備
            foreach (UITweener twn in tweens)
            {
                if (twn)
                {
                    // CopyTweenAlpha does not copy style, so it is forced to Once here; resetting
                    // and disabling parks each tween at its start value until PlayAnimation.
                    twn.style = UITweener.Style.Once;
                    twn.ResetToBeginning();
                    twn.enabled = false;
                }
            }
        }
        else
        {
            base.InitAnimation(index);
        }
    }

    // tweener を コピー
    private UITweener CopyTweenAlpha(TweenAlpha source, GameObject target)
    {
        // Tween 取得
        TweenAlpha alpha = target.GetComponent<TweenAlpha>();
        if (alpha == null)
        {
            alpha = target.AddComponent<TweenAlpha>();
        }

        // 必要最小限だけ
        alpha.from = source.from;
        alpha.to = source.to;
        CopyTween(source, alpha);

        return alpha;
    }

    // tweens のパラメーター copy
    private void CopyTween(UITweener source, UITweener target)
    {
        target.duration = source.duration;
        target.delay = source.delay;
        target.animationCurve = source.animationCurve;
        target.ignoreTimeScale = source.ignoreTimeScale;
    }

    // アニメーションの再生
    public override void PlayAnimation(int index)
    {
        // 達成演出のアニメーションの再生
        if (isAreaClearAnimation)
        {
            // tweenAlpha 再生
            if (tweens != null && tweens.Count > 0)
            {
                UITweener tw2 = null;
                foreach (UITweener tw in tweens)
                {
                    if (tw)
                    {
                        if (tw2 == null)
                        {
                            tw2 = tw;
                        }
                        // Picks the tween that finishes last. Stars with delay 0 and duration 1
                        // lose to a completion tween with delay 1 and duration 2, which ends at 3
                        // seconds; on a tie the earlier entry stays.
                        if ((tw.delay + tw.duration) > (tw2.delay + tw2.duration))
                        {
                            tw2 = tw;
                        }

                        tw.PlayForward();
                    }
                }

                if (tw2 != null)
                {
                    //一番後のものに終了フラグ
                    EventDelegate.Set(tw2.onFinished, LambdaCallback.Create(tw2.gameObject, () => {
                        //アニメーションを終了に
                        isAnim = false;
                        //クリア用を表示して、それ以外を非表示
                        foreach (GameObject go in constellations)
                        {
                            // The completion object is itself in the list, so this leaves it as
                            // the only active entry.
                            go.SetActive((go == clearConstellation));
                        }
                    }).Exec);
                }
            }
        }
        else
        {
            // 通常のアニメーションの再生
            base.PlayAnimation(index);
        }
    }
    
    /// <summary>
    /// Appends the completion object as entry 5, so base loops over the list also cover it;
    /// SetTextures, for one, loads texture_06 for it.
    /// </summary>
    protected override void PushObjects()
    {
        base.PushObjects();
        constellations.Add(clearConstellation.gameObject);
    }
}
}
