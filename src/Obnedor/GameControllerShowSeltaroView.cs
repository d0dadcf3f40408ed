/*
 * Coroutine that reveals the board's tiles, optionally fading each one in with staggered delays.
 * While it runs, a skip collider is active, and OnSkip sets a flag that ends the fade loops early.
 * All tiles are then forced to full visibility, selection and round start are enabled, and the
 * mode-specific ending runs.
 */
using UnityEngine;
using System.Collections;
using ShanghaiLib;

namespace Obnedor
{
	public class GameControllerShowSeltaroView : GameControllerBase {
		[SerializeField]
		protected GameObject SkipCollider = null;	// スキップのあたり判定
		[SerializeField]
		protected float tweenDuration = 0.1f;
		[SerializeField]
		protected float nextDuration = 0.033f;	// 一つの牌の表示が完了しなくても次の牌を表示し始める時間


		public virtual IEnumerator Show(bool animation) {
			SkipCollider.SetActive(true);
			gameParameter.IsShowSeltaroSkip = false;

			if(animation) {
				// Every tile is hidden first, so tiles that have not been tweened yet stay
				// invisible.
				hdoList.ForEach(delegate(SeltaroDisplayObject obj) {obj.alpha = 0.0f;});
				TweenAlphaWithChildren ta = null;
				float delay = 0.0f;
				foreach(SeltaroDisplayObject hdo in hdoList) {
					if(gameParameter.IsShowSeltaroSkip) {
						break;
					}
					ta = TweenAlphaWithChildren.Begin(hdo.gameObject, tweenDuration, 1.0f);
					ta.alpha = 0.0f;
					ta.from = 0.0f;
					ta.delay = delay;
					ta.ignoreTimeScale = false;
					// Each tile starts nextDuration after the previous one. With the defaults,
					// tile n begins after n*0.033 s.
					delay += nextDuration;
				}

				// アニメーション終了待ち
				while(!gameParameter.IsShowSeltaroSkip && ta != null && ta.enabled) {
					yield return null;
				}

				//　スキップ時・完了時は牌の表示を完了して終わる
				hdoList.ForEach(delegate(SeltaroDisplayObject obj)
				                {
					TweenAlphaWithChildren ta2 = obj.GetComponent<TweenAlphaWithChildren>();
					if(ta2) {
						// Setting the factor to 1 and disabling the tween stops any fade still
						// running, so it cannot override the full alpha set next.
						ta2.tweenFactor = 1.0f;
						ta2.enabled = false;
					}
					obj.alpha = 1.0f;
				});
			}
			else {
				hdoList.ForEach(delegate(SeltaroDisplayObject obj) {obj.alpha = 1.0f;});
			}

			gameParameter.IsSeltaroSelectable = true;
			gameParameter.IsRoundStarted = true;
			SkipCollider.SetActive(false);

			// コンス・ブラックホール・スピード固有の処理
			if( IsConstellationScene ) {
				EndConstellation();
			}
			else if( IsBlackholeScene ) {
				EndBlackhole();
			}
			else if( IsSpeedScene ) {
				EndSpeed();
			}
			yield break;
		}

		//================
		// コンス系メソッド
		//================
		protected void EndConstellation() { // 見せて終了
			ShanghaiSceneManager cSM = sceneBase as ShanghaiSceneManager;
			// With an Animation component, the round timer starts from zero. Otherwise it resumes.
			if(GetComponent<Animation>()) {
				gameParameter.RoundTimer.TimerStart(0.0f, 0.0f);
			}
			else {
				gameParameter.RoundTimer.TimerReStart();
			}
			// 取れる状態の牌を表示
			cSM.ShowGettableHais();
		}

		//================
		// ブラックホール用メソッド
		//================
		protected void EndBlackhole(){ // 見せて終了
			gameParameter.SeltaroRootPanel.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
		}

		//================
		// スピード用メソッド
		//================

		protected void EndSpeed() {
			EndBlackhole();
		}

//-----------------------------------------------------
		//================//// 牌表示 スキップ //// ================//
		public void OnSkip() {
			// Show checks this flag between tiles and while waiting, and stops animating when it
			// is set.
			gameParameter.IsShowSeltaroSkip = true;
			// クイズ動画再生中・写真表示中ならば動画・背景演出スキップ
			if(gameParameter.ModelBg != null && gameParameter.IsFinishLoadModelBg) {
				gameParameter.ModelBg.SkipAnim();
			}
		}

		public void SetColliderEnabled( bool enable ) {
			SkipCollider.SetActive(enable);
		}
	}
}
