/*
 * Spawns a score effect at each given object's world position, parented under the score root with
 * unit scale, sets its score and attaches the optional finish callback to every instance. Init
 * only loads the prefab.
 */
using UnityEngine;

namespace Obnedor {
	public class GameControllerArrivalScore : GameControllerBase {

		private GameObject prefab;

		public override void Init (ShanghaiSceneBase sceneBase, GameParameterBase gameParameter) {
			prefab = Resources.Load("Prefabs/Effect/MainGame/ArrivalScore") as GameObject;
		}

		public void Show(GameObject scoreRoot, GameObject[] parents, int score, System.Action onFinish = null) {
			foreach (var p in parents) {
				var g = Instantiate(prefab, p.transform.position, Quaternion.identity);
				g.transform.parent = scoreRoot.transform;
				g.transform.localScale = new Vector3(1, 1, 1);

				var arrivalScore = g.GetComponent<ArrivalScore>();
				arrivalScore.Score = score;

				if (onFinish != null) {
					arrivalScore.OnFinishAnim = onFinish;
				}
			}
		}
	}
}
