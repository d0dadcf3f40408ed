/*
 * Extends the constellation background for the NEW_DRAGON area with an area-clear sequence. If
 * progress shows the area is already cleared, SetInvisibleBorder snaps the first five
 * constellations to fixed positions, shows the clear constellation and starts an endlessly looping
 * spin. If a clear animation is pending, InitAnimation copies tween settings from the template
 * objects onto the constellations and the clear constellation. PlayAnimation then starts those
 * tweens, and when the one that ends last finishes, it clears isAnim and starts the rotation
 * tween. InitAnimation must therefore run before PlayAnimation.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Obnedor
{
	/// <summary>
	/// 新大陸の星座背景
	/// </summary>
	public class ConstellationBgNewDragon : ConstellationBg
	{
		[SerializeField] private GameObject clearConstellation;
		[SerializeField] private GameObject clearConstellation2;
		[SerializeField] private GameObject animObj1;
		[SerializeField] private GameObject animObj2;
		[SerializeField] private GameObject animObj3;
		[SerializeField] private float cameraScale = 1.0f;
		
		/// <summary>
		/// Final local positions for the first five constellations; entry i goes to
		/// constellations[i], so that list needs at least five entries.
		/// </summary>
		private static readonly Vector3[] TweenPositionArray = new []
			{
				new Vector3(-380.0f, 123.0f, -7.0f),
				new Vector3(380.0f, 123.0f, -7.0f),
				new Vector3(235.0f, -323.0f, -7.0f),
				new Vector3(-235.0f, -323.0f, -7.0f),
				new Vector3(0.0f, 400.0f, -7.0f),
			};

		public override bool IsAreaClearAnimation { get { return isAnim; } }
		public override float AreaClearAnimationStartCameraScale { get { return cameraScale; } }

		/// <summary>
		/// True when either area-clear flag is set; this chooses the clear-animation branch in the
		/// overrides below.
		/// </summary>
		bool isAreaClearAnimation
		{
			get { return isAreaClear || isAllAreaClear; }
		}

		/// <summary>
		/// Set from the flags in SetAreaClear and cleared by the finish callback in PlayAnimation;
		/// exposed through IsAreaClearAnimation.
		/// </summary>
		private bool isAnim;
		private List<UITweener> tweens = new List<UITweener>();
		private UITweener rotationTween;
		public override void SetAreaClear(bool areaClear, bool allAreaClear)
		{
			base.SetAreaClear(areaClear, allAreaClear);
			// Read after the base call, so isAnim reflects the state the base leaves.
			isAnim = isAreaClearAnimation;
		}

		public override void SetInvisibleBorder(int start, bool a)
		{
			// While a clear animation is pending, border setup is skipped; InitAnimation and
			// PlayAnimation take over the constellations.
			if (isAreaClearAnimation)
			{
				return;
			}

			base.SetInvisibleBorder(start, a);

			//エリアクリアしたかどうか、星座演出が流れるかどうかを判定
			var commonManager = CommonManager.GetInstance();
			var data = commonManager.GetOptionManager<DataManager>();
			var status = data.ShStatus;
			bool isAreaClear = false;
			//最後までクリア条件
			int currentArea = StageDataUtil.GetConstellationIndex(SELECTED_AREA.NEW_DRAGON) + 1/*今いるエリアのIndex*/;
			int maxArea = status.MaxArea;
			int maxStage = status.MaxStage;
			if (commonManager.IsHard)
			{
				maxArea = status.MaxAreaHard;
				maxStage = status.MaxStageHard;
			}
			// Cleared when progress is past this area, or in this area with max stage at least
			// 100. Example: with currentArea 6 and MaxArea 6, MaxStage 100 counts as cleared and
			// 99 does not.
			if (maxArea > currentArea || (maxArea == currentArea && maxStage >= 100))
			{
				isAreaClear = true;
			}
			
			if (isAreaClear)
			{
				// Places the constellations directly at the same end points that InitAnimation
				// tweens to.
				for (int i = 0; i < TweenPositionArray.Length; i++)
				{
					constellations[i].transform.localPosition = TweenPositionArray[i];
				}

				clearConstellation.SetActive(true);
				var tweenAlpha = clearConstellation2.GetComponent<TweenAlpha>();
				SetPossibleSelectTweenAlpha(tweenAlpha, 5);

				var x = clearConstellation.GetComponent<UIWidget>().alpha = 1f;
				// The spin runs on this object itself: to is a full z turn over 360 seconds, about
				// one degree per second, looping and affected by time scale.
				var tweenRotation = gameObject.AddComponent<MyTweenRotation>();
				tweenRotation.to = new Vector3(0, 0, 360f);
				tweenRotation.duration = 360;
				tweenRotation.ignoreTimeScale = false;
				tweenRotation.style = UITweener.Style.Loop;
				tweenRotation.ResetToBeginning();
				tweenRotation.PlayForward();
			}
		}

		public override void InitAnimation(int index)
		{
			if (isAreaClearAnimation)
			{
				// Resets tweens from a previous run to their start and disables them before the
				// list is rebuilt, so stale tweens do not replay.
				foreach (var t in tweens)
				{
					if (t)
					{
						t.style = UITweener.Style.Once;
						t.ResetToBeginning();
						t.enabled = false;
					}
				}
				tweens.Clear();
                
				var tRot = animObj3.GetComponent<MyTweenRotation>();
				// Only configured here; PlayAnimation starts it after the other tweens have
				// finished.
				rotationTween = CopyTweenRotation(tRot, this.gameObject);
				var tPos = animObj1.GetComponent<TweenPosition>();
				// The copied from/to are replaced: each tween runs from the constellation's
				// current position to its TweenPositionArray slot. Without a template
				// TweenPosition, the constellations are only activated.
				for (int i = 0; i < 5; i++)
				{
					if (tPos)
					{
						var t = CopyTweenPosition(tPos, constellations[i]);
						t.from = t.transform.localPosition;
						t.to = TweenPositionArray[i];
						tweens.Add(t);
					}
					constellations[i].SetActive(true);
				}
                
				var tAlpha = animObj2.GetComponent<TweenAlpha>();

				tweens.Add(CopyTweenAlpha(tAlpha, clearConstellation));
				clearConstellation.SetActive(true);
			}
			else
			{
				base.InitAnimation(index);
			}
		}

		/// <summary>
		/// Reuses a TweenAlpha already on the target or adds one, so repeated calls do not stack
		/// components; the two copy methods below work the same way.
		/// </summary>
		private UITweener CopyTweenAlpha(TweenAlpha source, GameObject target)
		{
			var t = target.GetComponent<TweenAlpha>();
			if (t == null)
			{
				t = target.AddComponent<TweenAlpha>();
			}
			t.from = source.from;
			t.to = source.to;
			CopyTween(source, t);
			return t;
		}
		private TweenPosition CopyTweenPosition(TweenPosition source, GameObject target)
		{
			var t = target.GetComponent<TweenPosition>();
			if (t == null)
			{
				t = target.AddComponent<TweenPosition>();
			}
			t.from = source.from;
			t.to = source.to;
			CopyTween(source, t);
			return t;
		}
		private UITweener CopyTweenRotation(MyTweenRotation source, GameObject target)
		{
			var t = target.GetComponent<MyTweenRotation>();
			if (t == null)
			{
				t = target.AddComponent<MyTweenRotation>();
			}
			t.from = source.from;
			t.to = source.to;
			CopyTween(source, t);
			return t;
		}
		/// <summary>
		/// Copies timing only; style, onFinished and endpoints stay as they are on the target.
		/// </summary>
		private void CopyTween(UITweener source, UITweener target)
		{
			target.duration = source.duration;
			target.delay = source.delay;
			target.animationCurve = source.animationCurve;
			target.ignoreTimeScale = source.ignoreTimeScale;
		}

		public override void PlayAnimation(int index)
		{
			if (isAreaClearAnimation)
			{
				if (tweens != null && tweens.Count > 0)
				{
					UITweener t1 = null;
					foreach (var t in tweens)
					{
						if (t)
						{
							// Keeps the tween with the largest delay plus duration, and the
							// earlier one on ties. Example: delay 1 with duration 2 ends at 3 and
							// wins over delay 0 with duration 2.5.
							if (t1 == null) { t1 = t; }
							if ((t.delay + t.duration) > (t1.delay + t1.duration))
							{
								t1 = t;
							}
							t.PlayForward();
						}
					}
					
					if(t1 != null)
					{
						// EventDelegate.Set replaces that tween's existing onFinished handlers.
						// rotationTween comes from InitAnimation, so it must have run first.
						EventDelegate.Set(t1.onFinished, LambdaCallback.Create(t1.gameObject, () =>
						{
							isAnim = false; 
							rotationTween.PlayForward();
						}, true).Exec);
					}
				}
			}
			else
			{
				base.PlayAnimation(index);
			}
		}

		protected override void PushObjects()
		{
			base.PushObjects();
			// clearConstellation2 is added after the entries the base pushes.
			constellations.Add(clearConstellation2.gameObject);
		}
		
	}
}
