/*
 * Controls how the black hole icon enters and idles. Init reads the saved played flag, the wait
 * timer and any continue data to choose State, hides the object, and clears the saved flag.
 * ShowAndPlayAnim later reveals the object and turns on the scale-in tween and the background
 * alpha only for ARRIVAL. SetWaitMove separately switches the looping rotation and fade tweens on
 * or off, and leaves both layers at half alpha when off.
 */
using UnityEngine;

namespace Obnedor
{
    public class BlackholeView : MonoBehaviour
    {
        [SerializeField]
        private TweenAlpha backTweenAlpha;

        [SerializeField]
        private TweenAlpha touchTweenAlpha;

        [SerializeField]
        private TweenRotation touchTweenRotation;

        [SerializeField]
        private TweenRotation backTweenRotation;

        /// <summary>
        /// ARRIVAL plays the scale-in when the icon is shown and RESIDENT appears without it; NONE
        /// is the value before Init runs.
        /// </summary>
        public enum Status
        {
            NONE,
            ARRIVAL,
            RESIDENT
        }

        public EventList EventList { get; set; }
        public Status State { get; private set; }
        /// <summary>
        /// Reflects only this object's own active flag, not whether its parents are active.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return gameObject.activeSelf;
            }
        }

        public void ResetPushButtonFlg()
        {
        }

        /// <summary>
        /// ブラックホールの表示状態をチェックし更新する
        /// </summary>
        public void Init()
        {
            CheckArrival();
        }

        /// <summary>
        /// ブラックホールの表示状態をチェックして更新する
        /// </summary>
        private void CheckArrival()
        {
            State = SetEnable();
        }

        /// <summary>
        /// WaitActionを実行する
        /// </summary>
        public void SetWaitMove(bool isEnable)
        {
            if (isEnable)
            {
                //ブラックホールとその周りのor 軌跡を回転させる
                touchTweenAlpha.from = 0.7f;
                // Each cycle fades the touch layer from 0.7 to fully clear while turning it one
                // full turn, from 360 down to 0 degrees.
                touchTweenAlpha.to = 0.0f;

                touchTweenRotation.from = new Vector3(0, 0, 360);
                touchTweenRotation.to = new Vector3(0, 0, 0);
            }
            else
            {
                //ブラックホールが裏返らないように0を保持しておく
                touchTweenRotation.transform.rotation = Quaternion.Euler(0, 0, 0);
            }
            touchTweenAlpha.enabled = isEnable;
            backTweenAlpha.enabled = isEnable;
            touchTweenRotation.enabled = isEnable;
            backTweenRotation.enabled = isEnable;
            
            //Tween使わないときは透過率を指定する
            backTweenAlpha.value = isEnable ? 1.0f : 0.5f;
            touchTweenAlpha.value = isEnable ? 1.0f : 0.5f;
        }

        /// <summary>
        /// ブラックホールの有効状態を設定する
        /// </summary>
        /// <returns>【アニメーションのステータス】 
        /// NONE:表示しない　ARRIVAL:アニメーション有り　RESIDENT:アニメーション無し</returns>
        private Status SetEnable()
        {
            Status ret = Status.NONE;
            CommonManager commonManager = CommonManager.GetInstance();
            DataManager saveDataManager = UserDataUtil.GetDataManager();
            

            //アニメーション開始フラグの状態を見る
            bool isStarted = PlayerPrefsManager.IsPlayedBlackholeAnimation();
            // A running wait timer blocks the arrival unless saved continue data exists; for
            // example, played flag set, timer 30 and no continue gives RESIDENT.
            bool isTimerActive = commonManager.BlackholePlayWaitTimeCount > 0;
            bool isContinued = saveDataManager.ContinueBHJson != null;

            bool isArrivalBlackhole = isStarted && ((isTimerActive == false) || isContinued);

            //TweenScaleを一時無効にする
            TweenScale tweenScale = GetComponent<TweenScale>();
            // The scale and background alpha tweens are stopped before hiding, so nothing animates
            // until ShowAndPlayAnim decides.
            tweenScale.enabled = false;
            //ブラックホールの後の青いグラデチャンネルをチカチカしないようにする
            backTweenAlpha.enabled = false;

            //ブラックホールを無効化する
            this.gameObject.SetActive(false);
            ret = isArrivalBlackhole ? Status.ARRIVAL : Status.RESIDENT;

            //アニメーション再生済みフラグを戻す
            PlayerPrefsManager.SetPlayedBlackholeAnimation(false);

            return ret;
        }

        /// <summary>
        /// アニメーションの状態に応じてブラックホールを表示し演出させる
        /// </summary>
        public void ShowAndPlayAnim()
        {
            //状態がArrivalだったらTweenScaleをONにする
            bool isTweenScaleActive = (this.State == Status.ARRIVAL);
            //ブラックホールを表示する
            TweenScale tweenScale = GetComponent<TweenScale>();
            // RESIDENT appears at its current scale with no tween.
            tweenScale.enabled = isTweenScaleActive;
            backTweenAlpha.enabled = isTweenScaleActive;
            this.gameObject.SetActive(true);
        }
    }
}
