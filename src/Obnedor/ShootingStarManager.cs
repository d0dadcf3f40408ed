/*
 * Same pool pattern as the fireworks: each frame a 1-in-30 chance restarts the first idle Star at
 * a random point over the shot range; if all are alive nothing happens.
 */
using UnityEngine;

namespace Obnedor {
	public class ShootingStarManager : MonoBehaviour {
		[SerializeField]
		MeshRenderer shotRange;
		[SerializeField]
		GameObject starRoot;

		Star[] stars;

		void Start () {
			stars = starRoot.GetComponentsInChildren<Star>();
		}

		void Update () {
			bool isCreate = Random.Range(0, 30) == 0;
			if (isCreate) {
				CreateStar();
			}
		}

		void CreateStar () {
			foreach (var star in stars) {
				if (star.IsAlive) {
					continue;
				}

				star.SetPosition(shotRange);
				star.Play();
				break;
			}
		}
	}
}
