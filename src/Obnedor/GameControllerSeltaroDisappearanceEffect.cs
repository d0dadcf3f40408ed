/*
 * Plays a randomly chosen disappearance effect: CalcPatternIndex picks a pattern index from 0 to
 * effectBase.Length - 1, and Show spawns it under the score root at the object's local position
 * moved 10 toward the camera in z, destroying it when its sprite animation completes.
 */
using UnityEngine;

namespace Obnedor {
	public class GameControllerSeltaroDisappearanceEffect : GameControllerBase {
		[SerializeField]
		GameObject[] effectBase;
		int effect_pattern;
		public int CurrentPatternIndex { get { return effect_pattern; } }

		public void CalcPatternIndex()
		{
			effect_pattern = Random.Range(0, effectBase.Length);
		}
		public void Show(GameObject parent)
		{
			GameObject rp = gameParameter.ScoreRootPanel;
			GameObject effect = NGUITools.AddChild(rp, effectBase[effect_pattern]);
			Vector3 effectPos = parent.transform.localPosition;
			effectPos.z -= 10;
			effect.transform.localPosition = effectPos;
			effect.GetComponent<SpriteAnimationOnComplete>().onComplete = (sa) => 
			{
				Destroy(effect);
			};
		}
	}
}
