/*
 * Abstract base for a fade overlay that runs a fade-out and then a fade-in, with subclasses
 * supplying the tween coroutines through OnFadeOut and OnFadeIn. State moves FadeNotStarted →
 * FadeOutTween → FullFilling → FadeInTween → FadeFinished. A start event is raised before each
 * tween and a finish event after it, and the object destroys itself once the fade-in completes.
 */
using System;
using System.Collections;
using UnityEngine;
//CommonLib->Lib

namespace Obnedor
{
    /// <summary>
    /// FadeInOutUIもしくはFadeInOutMainCamera内で実行されている フェードのBase
    /// NormalFade RippleFadeの部分
    /// 各シーン遷移のスクリプトから呼び出し
    /// </summary>
    public abstract class FadeVeilBase : MonoBehaviour
    {
        #region enum

        public enum State
        {
            FadeNotStarted,//何もしていない
            FadeOutTween,//FadeOutしている中間
            FullFilling,//FadeOutがおわり、フェード状態
            FadeInTween,//FadeIn中
            FadeFinished//FadeIn終了
        }

        #endregion

        #region events

        public event Action onFadeOutStart;
        public event Action onFadeOutFinished;
        public event Action onFadeInStart;
        public event Action onFadeInFinished;

        #endregion

        #region propaties

        public State state { get; private set; }

        #endregion

        public abstract void OnAwake();

        void Awake()
        {
            OnAwake();
        }

        public void FadeOut()
        {
            // A new fade-out is refused while one is running or the screen is filled.
            if ((state == State.FadeNotStarted) || 
                (state == State.FadeFinished))
            {
                StartCoroutine(FadeOutExec());
            }

        }

        protected abstract IEnumerator OnFadeOut();

        IEnumerator FadeOutExec()
        {
            if (onFadeOutStart != null)
            {
                onFadeOutStart();
            }
            state = State.FadeOutTween;
            // State becomes FullFilling only after the subclass coroutine has fully completed, so
            // the tween length is defined entirely by OnFadeOut.
            yield return StartCoroutine(OnFadeOut());
            state = State.FullFilling;
            if (onFadeOutFinished != null)
            {
                onFadeOutFinished();
            }
        }

        public void FadeIn()
        {
            // Accepting FadeOutTween lets a fade-in be requested before the fade-out coroutine has
            // finished.
            if ((state == State.FullFilling) || (state == State.FadeOutTween))
            {
                StartCoroutine(FadeInExec());
            }
        }

        protected abstract IEnumerator OnFadeIn();

        IEnumerator FadeInExec()
        {
            if (onFadeInStart != null)
            {
                onFadeInStart();
            }
            state = State.FadeInTween;
            yield return StartCoroutine(OnFadeIn());
            state = State.FadeFinished;
            if (onFadeInFinished != null)
            {
                onFadeInFinished();
            }
            // onFadeInFinished handlers run before Destroy is called, so they can still reach this
            // component and its fields.
            Destroy(gameObject);
        }
    }
}
