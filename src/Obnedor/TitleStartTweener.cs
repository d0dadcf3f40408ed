using UnityEngine;
using System.Collections;

namespace Obnedor
{
	/// <summary>
	/// タイトル開始ボタン演出制御クラス
	/// </summary>
	public class TitleStartTweener : MonoBehaviour
	{
		#region Inspector
		/// <summary>
		/// 演出を行う開始ボタンオブジェクト
		/// </summary>
		public GameObject mStartButton;
		#endregion

		#region フィールド
		
		/// <summary>
		/// 演出終了フラグ
		/// </summary>
		private bool endTweenFlag;
		
		/// <summary>
		/// α値を1にする演出の時間
		/// </summary>
		public float AlphaOnTime = 0.25f;
		
		/// <summary>
		/// 点滅演出停止時にα値が1を保つ時間
		/// </summary>
		public float AlphaKeepTime = 0.8f;
		
		/// <summary>
		/// α値を最小値にする演出の時間
		/// </summary>
		public float AlphaOffTime = 0.25f;

		/// <summary>
		/// 開始ボタン演出実行後の最小α値
		/// </summary>
		public float AlphaMinValue = 0.2f;

		#endregion

		#region メソッド
	    
		// Use this for initialization
		void Start ()
		{
			// Falls back to this object so the blink works when the button is the component's own
			// object.
			if(mStartButton == null)
			{
				mStartButton = gameObject;
			}
			StartCoroutine(DoFlashAnimation());
		}
	    
		// Update is called once per frame
		void Update ()
		{
	    
		}
		
		/// <summary>
		/// 点滅アニメーションを実行するコルーチン
		/// </summary>
		/// <returns>コルーチン</returns>
		private IEnumerator DoFlashAnimation()
		{
			// 演出を無限に繰り返す
			while (true)
			{
				// αを任意時間で1にする演出を実行
				TweenAlpha animObj = TweenAlpha.Begin(mStartButton, AlphaOnTime, 1);
				// The callback is added to the tween's onFinished on every pass; it only sets the
				// flag the loop below polls.
				EventDelegate.Add(animObj.onFinished, LambdaCallback.Create(gameObject, () =>
					{
						this.OnFinishedTween();
					}, true).Exec);
				// 終了通知が来るまで待ってから次に進む
				while(endTweenFlag == false)
				{
					// Polls each frame until OnFinishedTween sets the flag; if the tween never
					// finishes, the loop stalls here.
					yield return 0;
				}
				// フラグを初期化してα値が1を保つ時間だけ止める
				endTweenFlag = false;
				// The button holds full alpha for AlphaKeepTime seconds before fading to
				// AlphaMinValue.
				yield return new WaitForSeconds(AlphaKeepTime);
				// αを任意時間で最小値にする演出を実行
				animObj = TweenAlpha.Begin(mStartButton, AlphaOffTime, AlphaMinValue);
				EventDelegate.Add(animObj.onFinished, LambdaCallback.Create(gameObject, () =>
					{
						this.OnFinishedTween();
					}, true).Exec);
				// 終了通知が来るまで待ってから次に進む
				while(endTweenFlag == false)
				{
					// Waits for the fade-out to finish; the flag is cleared next so the fade-in
					// wait starts fresh.
					yield return 0;
				}
				// フラグを初期化して次ループに移動
				endTweenFlag = false;
			}
		}
		
		/// <summary>
		/// 演出終了通知受け取り
		/// </summary>
		public void OnFinishedTween()
		{
			// Only sets the flag; the coroutine clears it after each wait.
			endTweenFlag = true;
		}
		#endregion
	}
}
