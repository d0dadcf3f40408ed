/*
 * Launches fireworks from a fixed pool of children: each frame has a 1-in-60 chance (the int Range
 * excludes 60) to restart the first idle firework at a random spot in the shot range with a random
 * red, yellow or green star.
 */
using UnityEngine;

namespace Obnedor {
	public class FireworkManager : MonoBehaviour {
		[SerializeField]
		MeshRenderer shotRange;
		[SerializeField]
		GameObject fireworkRoot;

		Firework[] fireworks;

		readonly Color[] starColorTable = {Color.red, Color.yellow, Color.green};

		void Start () {
			fireworks = fireworkRoot.GetComponentsInChildren<Firework>();
		}

		void Update () {
			bool isCreate = Random.Range(0, 60) == 0;
			if (isCreate) {
				CreateFirework();
			}
		}

		void CreateFirework () {
			foreach (var firework in fireworks) {
				if (firework.IsAlive) {
					continue;
				}

				firework.SetPosition(shotRange.bounds);
				firework.StarColor = starColorTable[Random.Range(0, starColorTable.Length)];
				firework.Play();
				break;
			}
		}
	}
}
