/*
 * Drives a background of five star textures held in one shared list, which is filled lazily from
 * the children Texture1 to Texture5 the first time an entry point needs it. SetTextures loads each
 * star's texture from a per-area bundle. SetInvisibleBorder, and the InitAnimation/PlayAnimation
 * pair, decide which stars pulse and which stay dimmed at 0.3 alpha. Both effects go through the
 * two virtual tween helpers, which subclasses can override along with the clear-animation hooks.
 * PlayAnimation does not fill the list itself, so InitAnimation or another entry point must run
 * first.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// 星座の背景クラス
/// </summary>
/// Startは使用せずSetTexturesを使用して背景を入れ替える
namespace Obnedor
{
public class ConstellationBg : MonoBehaviour
{
    protected const float DISABLE_ALPHA = 0.3f;	// Alpha値小
    // 達成エリアフラグ
    protected bool isAreaClear;
    // 全達成エリアフラグ
    protected bool isAllAreaClear;
    /// <summary>
    /// Filled once by PushObjects, only while empty; an entry's index is its star number minus one
    /// and also scales its pulse delay.
    /// </summary>
    protected List<GameObject> constellations = new List<GameObject>();
    
    // 達成演出アニメーションを行うか
    public virtual bool IsAreaClearAnimation
    {
        get
        {
            return false;
        }
    }
    
    // 達成演出アニメーションをするときのカメラのScale
    public virtual float AreaClearAnimationStartCameraScale
    {
        get {
            return 1.0f;
        }
    }

    // 指定した値以下の星を光らせる
    public virtual void SetInvisibleBorder(int start, bool isStageEffect = false)
    {
        if (constellations.Count == 0)
        {
            PushObjects();
        }

        for (int i = 0; i < constellations.Count; i++)
        {
            TweenAlpha tweenAlpha = constellations[i].GetComponent<TweenAlpha>();

            // ステージ演出か
            bool flag = isStageEffect ? start > i : start >= i;

            // UITweenを作成
            if (flag)
            {
                SetPossibleSelectTweenAlpha(tweenAlpha, i);
            }
            else
            {
                SetInpossibleSelectTweenAlpha(tweenAlpha, i);
            }
        }
    }
    
    // 選択可能なパーツのAlpha値を変化させるアニメーションの設定
    protected virtual void SetPossibleSelectTweenAlpha(TweenAlpha tweenAlpha, int no)
    {
        if (tweenAlpha == null)
        {
            // When no tween exists one is added to the star itself, so later calls find it through
            // GetComponent.
            tweenAlpha = constellations[no].AddComponent<TweenAlpha>();
        }
        tweenAlpha.to = DISABLE_ALPHA;
        tweenAlpha.from = 1.0f;
        tweenAlpha.duration = 2f;
        tweenAlpha.animationCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        // Staggers the pulses: star 3 starts 1.2 seconds after star 0, and each then cycles
        // between full and 0.3 alpha over 2 seconds.
        tweenAlpha.delay = no * 0.4f;
        tweenAlpha.style = UITweener.Style.PingPong;
        tweenAlpha.PlayForward();
        
        UIWidget widget = tweenAlpha.GetComponent<UIWidget>();
        if(widget) {
            widget.alpha = 1.0f;
        }
    }
    
    // 選択不可なパーツのAlpha値の設定
    protected virtual void SetInpossibleSelectTweenAlpha(TweenAlpha tweenAlpha, int no)
    {
        // Without a tween the texture alpha is set directly, with no animation; with one, it fades
        // once from its current value down to 0.3, following game time.
        if (tweenAlpha == null)
        {
            UITexture tex = constellations[no].GetComponent<UITexture>();;
            if(tex) {
                tex.alpha = DISABLE_ALPHA;
            }
        }
        else
        {
            tweenAlpha.SetStartToCurrentValue();
            tweenAlpha.to = DISABLE_ALPHA;
            tweenAlpha.style = UITweener.Style.Once;
            tweenAlpha.ignoreTimeScale = false;
            tweenAlpha.PlayForward();
        }
    }
    
    // テクスチャを差しかえる
    public virtual void SetTextures(int area, Action callback = null)
    {
        if (constellations.Count == 0)
        {
            PushObjects();
        }
        // Area 3 gives the bundle name area_bg_03, and that one bundle holds every star's texture.
        string bundleName = string.Format("area_bg_{0:D2}", area);

        DeviceConsole.Log("-SH-:ConstellationBg::SetTextures bundleName : " + bundleName);
        for(int i = 0; i < constellations.Count; ++i)
        {
            UITexture tex = constellations[i].GetComponent<UITexture>();
            //横に 1 から連番でつける
            string assetName = string.Format("texture_{0:D2}", (i+1));
            DeviceConsole.Log("-SH-:ConstellationBg::SetTextures assetName : " + assetName);

            // Only the last star's load carries the callback; the earlier loads run without it and
            // are not awaited.
            if (i == (constellations.Count -1) && callback != null)
            {
                bool res = Shanghai.ResourceManager.LoadTexture(Shanghai.ResourceManager.NormalizeBundleName(bundleName), assetName, (texture) => {
                    tex.mainTexture = texture;
                    callback();
                });

                // When the load cannot be started, the callback still runs so the caller is
                // notified.
                if (!res)
                {
                    callback();
                    return;
                }
            }
            else
            {
                Shanghai.ResourceManager.LoadTexture(Shanghai.ResourceManager.NormalizeBundleName(bundleName), assetName, (texture) => {
                    tex.mainTexture = texture;
                });
            }
        }
    }
    
    // Startアニメーション初期化
    public virtual void InitAnimation(int index)
    {
        if (constellations.Count == 0)
        {
            PushObjects();
        }
        
        UITexture tex = constellations[index].GetComponent<UITexture>();
        tex.alpha = DISABLE_ALPHA;
    }
    
    // Startアニメーション再生
    public virtual void PlayAnimation(int index)
    {
        TweenAlpha tweenAlpha = constellations[index].GetComponent<TweenAlpha>();
        SetPossibleSelectTweenAlpha(tweenAlpha, index);
    }
    
    // 星パーツのGameObjectをオブジェクトリストに保存する
    protected virtual void PushObjects()
    {
        // Each child Texture1 to Texture5 must exist, or the lookup result cannot be dereferenced;
        // subclasses may append further entries after these five.
        for (int i = 0; i < 5; i++)
        {
            GameObject obj = transform.FindChild("Texture" + (i + 1)).gameObject;
            constellations.Add(obj);
        }
    }

    // 達成したエリア(または星座)がある場合フラグを保存する
    public virtual void SetAreaClear(bool areaClear, bool allAreaClear)
    {
        // Only stored here; the base class does not read these flags, and subclasses decide what
        // they trigger.
        isAreaClear = areaClear;
        isAllAreaClear = allAreaClear;
    }
}
}
