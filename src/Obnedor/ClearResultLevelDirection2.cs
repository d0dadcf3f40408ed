/*
 * Animates a clear-result experience gauge that builds its own level view under an anchor. Init
 * must run first. It takes the stored total as the target, starts the counter at that total minus
 * GetLevelPoint, and links the level view's previous-animation callback to
 * FinishRootTweenAnimation, which starts MoveExpBar. The coroutine adds points each frame and lets
 * the level view decide when a level is crossed. Skip moves every tween to its end state, ends the
 * loop through moveExp, and shows the final total.
 */
using UnityEngine;
using System.Collections;

namespace Obnedor {
	public class ClearResultLevelDirection2 : MonoBehaviour {

		private const float ADD_EXP_GAUGE = 100f;

		[SerializeField] private UISlider experienceSlider;

		[SerializeField] private UITweener[] rootTweens;

		[SerializeField] private GameObject levelViewAnchor;
		[SerializeField] private TweenAlpha sliderTA;
		[SerializeField] private TweenAlpha levelViewTA;

		private LevelView2 levelView;
		private int getLevelPoint;
		private int countUpExp;
		private int finishExp;
		/// <summary>
		/// Cleared by Skip. MoveExpBar checks it each time it resumes after a frame.
		/// </summary>
		private bool moveExp = true;
		private float countUpRemainder;

		public int GetLevelPoint {
			get {
				return this.getLevelPoint;
			}
			set {
				this.getLevelPoint = value;
			}
		}

		public System.Action FinishCountUpEvent { set; get; }

		public void Init() {
			var ss = UserDataUtil.GetShanghaiStatus();
			this.finishExp = ss.LevelPoint;
			// Example: a stored total of 1250 with 50 gained starts the counter at 1200.
			this.countUpExp = this.finishExp - this.GetLevelPoint;
			this.levelView = LevelView2.Create(this.levelViewAnchor);
			this.levelView.Init();
			this.levelView.onPrevObjectAnimationFinish = this.FinishRootTweenAnimation;
			this.levelView.SetLevelPoint(this.countUpExp);
			this.experienceSlider.value = this.CalcExperienceSliderValue(this.countUpExp);
		}

		public void PlayRootTweenAnimation() {
			if (rootTweens.Length > 0) {
				foreach(var tw in rootTweens) {
					tw.PlayForward();
				}
			}
		}

		public void FinishRootTweenAnimation() {
			StartCoroutine("MoveExpBar");
		}

		private IEnumerator MoveExpBar() {
			while(this.moveExp) {
				this.countUpRemainder += ADD_EXP_GAUGE * Time.deltaTime;
				int addExp = (int)this.countUpRemainder;
				this.countUpRemainder -= addExp;
				this.countUpExp += addExp;

				// When UpdateLevelPoint returns true, the loop stops with a full gauge and the
				// counter reset to PrevLevelNeedExp. Within this class it starts again only
				// through FinishRootTweenAnimation.
				if( this.levelView.UpdateLevelPoint(this.countUpExp) ){
					this.experienceSlider.value = 1f;
					this.countUpExp = this.levelView.PrevLevelNeedExp;
					break;
				}
				else if (this.countUpExp >= this.finishExp) {
					// Clamps the gauge to the target so that overshoot from a large frame step is
					// not shown.
					this.experienceSlider.value = this.CalcExperienceSliderValue(this.finishExp);
					FinishCountUpEvent();
					break;
				} else {
					this.experienceSlider.value = this.CalcExperienceSliderValue(this.countUpExp);
				}
				yield return null;
			}
		}

		/// <summary>
		/// Fraction of the current level span. Example: with prev 1000 and next 1500, 1200 points
		/// gives 0.4.
		/// </summary>
		private float CalcExperienceSliderValue(int nowExp) {
			float tmp1 = nowExp - this.levelView.PrevLevelNeedExp;
			float tmp2 = this.levelView.NextLevelNeedExp - this.levelView.PrevLevelNeedExp;
			return tmp1 / tmp2;
		}

		public void Skip() {

			if (rootTweens.Length > 0) {
				foreach(var tw in rootTweens) {
					tw.tweenFactor = 1f;
				}
			}

			this.levelViewTA.tweenFactor = 1;
			this.levelViewTA.value = 1;
			this.sliderTA.tweenFactor = 1;
			this.sliderTA.value = 1;

			// Ends MoveExpBar the next time it checks the loop condition, rather than through
			// StopCoroutine.
			this.moveExp = false;
			this.levelView.SkipAnim(-1);
			experienceSlider.value = this.CalcExperienceSliderValue(finishExp);
			FinishCountUpEvent();
		}
	}
}
