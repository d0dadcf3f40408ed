/*
 * Animates the experience gauge and level display on a clear-result screen. Setting GetLevelPoint
 * winds the level view back to the stored total minus that gained amount. PlayAnimation fades in
 * the two child objects, and FinishAnimation starts the MoveExpBar coroutine. The coroutine counts
 * points up frame by frame until it reaches a level-up, the max level or the stored total. Skip
 * stops the coroutine and jumps straight to the final total. Both the coroutine and Skip invoke
 * FinishCountUpEvent without a null check, so it has to be assigned before either finishes.
 */
using UnityEngine;
using System.Collections;

namespace Obnedor {
	public class ClearResultLevelDirection : MonoBehaviour {

		private const float ADD_EXP_GAUGE = 100f;


		[SerializeField] private UISlider experienceSlider;
		[SerializeField] private LevelView levelView;
    
		/// <summary>
		/// Points gained in this result; assigning it through the property also runs Init, which
		/// rewinds the display.
		/// </summary>
		private int getLevelPoint;
		private int countUpExp;
		private float countUpRemainder;

		public int GetLevelPoint {
			get {
				return this.getLevelPoint;
			}
			set {
				this.getLevelPoint = value;
				this.Init();
			}
		}

		public System.Action FinishCountUpEvent { set; get; }
      
		private void Init() {
			var ss = UserDataUtil.GetShanghaiStatus();
			// Example: a stored total of 1250 with 50 gained starts the view and the counter at
			// 1200.
			this.levelView.LevelPoint = ss.LevelPoint - this.GetLevelPoint;
			this.experienceSlider.value = this.CalcExperienceSliderValue(this.levelView.LevelPoint);
			this.countUpExp = this.levelView.LevelPoint;
		}
    
		public void PlayAnimation() {
			var ta1 = this.transform.FindChild("LevelView").GetComponent<TweenAlpha>();
			var ta2 = this.transform.FindChild("ExperienceSlider").GetComponent<TweenAlpha>();
			ta1.enabled = true;
			ta2.enabled = true;
		}
      
		public void FinishAnimation() {
			StartCoroutine("MoveExpBar");
		}

		private IEnumerator MoveExpBar() {
			while(true) {
				// Adds 100 per second in whole points; the fraction of a point carries over
				// to later frames.
				this.countUpRemainder += ADD_EXP_GAUGE * Time.deltaTime;
				int addExp = (int)this.countUpRemainder;
				this.countUpRemainder -= addExp;
				this.countUpExp += addExp;

				// On a level-up the loop ends without raising FinishCountUpEvent, and LevelUp
				// resets countUpExp, so counting continues only if MoveExpBar is started again.
				if (this.countUpExp >= this.levelView.NextLevelNeedExp && !this.levelView.IsMaxLevel) {
					this.LevelUp();
					break;
				}else if (this.levelView.IsMaxLevel){
					FinishCountUpEvent();
					break;
				} else if (this.countUpExp >= this.CalcAddTotalExp()) {
					this.experienceSlider.value = this.CalcExperienceSliderValue(this.CalcAddTotalExp());
					FinishCountUpEvent();
					break;
				} else {
					this.experienceSlider.value = this.CalcExperienceSliderValue(this.countUpExp);
					this.levelView.LevelPoint = this.countUpExp;
				}
				// Waits about one frame before the next step.
				yield return new WaitForSeconds(0f);
			}
		}
      
		private void LevelUp() {
			this.experienceSlider.value = 1f;
			this.levelView.LevelPoint = this.levelView.NextLevelNeedExp;
			// The counter restarts at whatever PrevLevelNeedExp reports after LevelPoint has been
			// set to the threshold.
			this.countUpExp = this.levelView.PrevLevelNeedExp;
			this.levelView.PlayLevelNameAnimation();
		}
      
		private int CalcAddTotalExp() {
			var ss = UserDataUtil.GetShanghaiStatus();
			return ss.LevelPoint;
		}
      
		/// <summary>
		/// Maps points to the gauge fraction inside the current level. Example: with prev 1000 and
		/// next 1500, 1200 points gives 200 / 500 = 0.4. At max level the gauge is always full.
		/// </summary>
		private float CalcExperienceSliderValue(int nowExp) {
			if (this.levelView.IsMaxLevel) {
				return 1f;
			} else {
				float tmp1 = nowExp - this.levelView.PrevLevelNeedExp;
				float tmp2 = this.levelView.NextLevelNeedExp - this.levelView.PrevLevelNeedExp;
				return tmp1 / tmp2;
			}
		}
      
		public void Skip() {
			var ta1 = transform.FindChild("LevelView").GetComponent<TweenAlpha>();
			var ta2 = transform.FindChild("ExperienceSlider").GetComponent<TweenAlpha>();
			ta1.value = 1;
			// Forces both fades fully visible and removes the tween components so they cannot play
			// again.
			Destroy(ta1);
			ta2.value = 1;
			Destroy(ta2);
			StopCoroutine("MoveExpBar");
			this.levelView.SkipAnim();
			this.levelView.LevelPoint = this.CalcAddTotalExp();
			experienceSlider.value = this.CalcExperienceSliderValue(this.levelView.LevelPoint);
			FinishCountUpEvent();
		}
	}
}
