/*
 * Cycles a set of background textures as a slideshow driven by elapsed time. Initialize builds one
 * UITexture per texture, cloning backGroundBase for each slot after the first, and finds which
 * slot the given timer's time falls into. OnUpdate is then called each frame: it adds
 * Time.deltaTime, fades the current slot out over the last part of its view time and hands over to
 * the next slot. Slot indices wrap, so the cycle repeats forever.
 */
using UnityEngine;

namespace Obnedor
{
public class BackGround2DController : MonoBehaviour
{
    /// <summary>
    /// ヤな条件を減らすための定数
    /// </summary>
    private const float timeLength = 60f;

    /// <summary>
    /// 背景画像を入れる配列
    /// </summary>
    [SerializeField]
    private GameObject backGroundBase;
    
    [SerializeField]
    private UITexture[] backGroundArray;
    
    /// <summary>
    /// Seconds each slot stays, indexed like backGroundArray; replaced by Initialize.
    /// </summary>
    [SerializeField]
    private float[] backGroundViewTime;
    
    /// <summary>
    /// Length of the fade-out at the end of each slot's view time, also in seconds.
    /// </summary>
    [SerializeField]
    private float[] backGroundFadeTime;

    /// <summary>
    /// OnUpdate does nothing until Initialize has run.
    /// </summary>
    private bool isInitialize = false;

    /// <summary>
    /// 現在の場所
    /// </summary>
    private int current
    {
        get { return _current; }
        // The setter wraps the index, so current++ past the last slot returns to 0.
        set { _current = value % backGroundArray.Length; }
    }

    private int _current = 0;

    /// <summary>
    /// 次の場所
    /// </summary>
    private int next
    {
        // The slot after current, wrapping to 0 after the last one.
        get { return (current + 1) % backGroundArray.Length; }
    }

    /// <summary>
    /// 経過時間カウント
    /// </summary>
    private float timeCount = 0;

    public void Initialize(Texture2D[] backGroundTextures, float[] viewTime, float[] fadeTime, CountUpTimer2 timer)
    {
        Debug.Log("BackGround2DControllerInitialized");
        // On a size mismatch the clones at index 1 and up are destroyed; index 0 is backGroundBase
        // itself and stays.
        if (backGroundArray.Length != backGroundTextures.Length)
        {
            for (int i = 1; i < backGroundArray.Length; i++)
            {
                if (backGroundArray[i] != null)
                {
                    Destroy(backGroundArray[i].gameObject);
                }
            }

            backGroundArray = new UITexture[backGroundTextures.Length];
        }

        backGroundViewTime = viewTime;
        backGroundFadeTime = fadeTime;

        // With no timer the cycle starts from slot 0 at time 0.
        float beginTime = (timer != null) ? timer.timeCount : 0f;

        //タイマーの値に合わせたindex探し
        current = 0;
        // Subtracts whole slot durations until the remainder fits in one slot; e.g. view times
        // {10, 20} and 25 s give current 1 with 15 s left.
        while (beginTime > backGroundViewTime[current])
        {
            beginTime -= backGroundViewTime[current];
            current++;
        }

        for (int i = 0; i < backGroundTextures.Length; i++)
        {
            if (i == 0)
            {
                // Slot 0 always reuses the base object; only missing slots are cloned.
                backGroundArray[0] = backGroundBase.GetComponent<UITexture>();
            }
            else if (backGroundArray[i] == null)
            {
                GameObject go = Instantiate(backGroundBase);
                // Passing false keeps the clone's local layout under this transform.
                go.transform.SetParent(transform, false);
                backGroundArray[i] = go.GetComponent<UITexture>();
                Debug.Log("i = " + i);
            }

            backGroundArray[i].color = Color.white;
            backGroundArray[i].mainTexture = backGroundTextures[i];

            //current以外はデプスを下げてα値を0に
            if (i != current)
            {
                backGroundArray[i].color = new Color(1f, 1f, 1f, 0f);
                // Non-current slots go transparent and one depth lower so the current slot draws
                // on top.
                backGroundArray[i].depth--;
            }
        }

        //もし経過時間がframe間の切り替わりだったら、frameの改めてのセットをする
        float movieTime = viewTime[current] - fadeTime[current];
        // A start time inside the current slot's fade window applies a partial alpha, computed
        // from beginTime and this slot's times, and shows the next slot underneath at full alpha.
        if (movieTime < beginTime)
        {
            float ratio = (beginTime - fadeTime[current]) / (viewTime[current] - fadeTime[current]);
            backGroundArray[current].alpha = Mathf.Lerp(1f, 0f, ratio);
            backGroundArray[next].alpha = 1f;
        }

        // Keeps the time already spent in the current slot so OnUpdate continues from it.
        timeCount = beginTime;

        isInitialize = true;
    }


    public void OnUpdate(CountUpTimer2 timer)
    {
        if (!isInitialize)
        {
            return;
        }

        float containing = backGroundViewTime[current];
        UITexture currentTexture = backGroundArray[current];

        timeCount += Time.deltaTime;

        //currentが終わったら
        if (containing < timeCount)
        {
            currentTexture.alpha = 0f;
            currentTexture.depth--;

            timeCount -= containing;

            backGroundArray[next].depth++;

            current++;
            Debug.Log("next = " + next);

            return;
        }

        //currentのフェードが始まったら
        float fade = containing - backGroundFadeTime[current];
        // fade is the moment the fade starts; with a view time of 10 and a fade time of 2, a
        // timeCount of 9 gives a ratio of (9-8)/2 = 0.5 and an alpha of 0.5.
        if (fade < timeCount)
        {
            float all = containing - fade;
            float continuous = timeCount - fade;

            float ratio = continuous / all;
            currentTexture.alpha = Mathf.Lerp(1f, 0f, ratio);

            // nextのα値を1に
            if(backGroundArray[next].alpha == 0f)
            {
                backGroundArray[next].alpha = 1f;
            }
        }
    }

}

}
