/*
 * A pooled shooting star: Play picks a random per-frame step, x between 1 and 2 and y between -10
 * and -15, Update adds it to the local position, and IsAlive clears once local y drops below -360.
 */
using UnityEngine;

namespace Obnedor {
	public class Star : MonoBehaviour {
		const float REMOVE_POS_Y = -360f;

		readonly Vector2 MIN_DIR = new Vector2(1, -10);
		readonly Vector2 MAX_DIR = new Vector2(2, -15);

		Vector3 dir;

		public bool IsAlive { get; private set; }

		protected virtual bool Update () {
			if (IsAlive == false) {
				return false;
			}

			transform.localPosition += dir;

			// エフェクト終了確認
			if (IsFinishEffect()) {
				IsAlive = false;
			}

			return true;
		}

		public virtual void Play () {
			dir = new Vector3(Random.Range(MIN_DIR.x, MAX_DIR.x), Random.Range(MIN_DIR.y, MAX_DIR.y));
			IsAlive = true;
		}

		public void SetPosition (MeshRenderer mesh) {
			var meshBound = mesh.bounds;
			float minX = meshBound.center.x + (-meshBound.size.x / 2);
			float maxX = meshBound.center.x + (meshBound.size.x / 2);
			float minZ = meshBound.center.z + (-meshBound.size.z / 2);
			float maxZ = meshBound.center.z + (meshBound.size.z / 2);
			// Places the star at a random x and z inside the mesh bounds, at the mesh's own
			// height.
			transform.position = new Vector3(Random.Range(minX, maxX), mesh.transform.position.y, Random.Range(minZ, maxZ));
		}

		bool IsFinishEffect () {
			return transform.localPosition.y < REMOVE_POS_Y;
		}
	}
}
