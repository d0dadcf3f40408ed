/*
 * One pooled firework: Play picks a random burst height and arms it, Update raises it each frame
 * until that height, fires the star, smoke and piece particles once, fades star particles using
 * StarColor, and clears IsAlive when the star particles have died so a manager can reuse it.
 */
using UnityEngine;

namespace Obnedor {
	[RequireComponent(typeof(TrailRenderer))]
	public class Firework : MonoBehaviour {
		[SerializeField]
		protected GameObject starEffect;
		[SerializeField]
		protected GameObject smokeEffect;
		[SerializeField]
		protected GameObject pieceEffect;
		[SerializeField]
		float ballSpeed;
		[SerializeField]
		float minExplodeRangeY;
		[SerializeField]
		float maxExplodeRangeY;

		float explodePosY;
		bool isExplode;

		public bool IsAlive { get; private set; }
		public Color StarColor { get; set; }

		protected virtual bool Update () {
			if (IsAlive == false) {
				return false;
			}

			// 到着位置を過ぎていなければ、指定したスピードで移動
			if (transform.position.y < explodePosY) {
				// Moves by ballSpeed per frame, so the rise speed depends on frame rate.
				MoveBall();
			}
			else if (isExplode == false) {
				// 指定位置に到着したら爆発
				Explode();
				GetComponent<TrailRenderer>().enabled = false;
			}

			// 星のエフェクトがあるなら色を変更
			if (starEffect.GetComponent<ParticleSystem>().IsAlive()) {
				UpdateStarColor();
			}

			// エフェクト終了確認
			if (IsFinishStarEffect()) {
				IsAlive = false;
			}

			return true;
		}

		public virtual void Play () {
			explodePosY = Random.Range(minExplodeRangeY, maxExplodeRangeY);
			GetComponent<TrailRenderer>().enabled = true;
			isExplode = false;
			IsAlive = true;
		}

		public void SetPosition (Bounds range) {
			float minX = range.center.x + (-range.size.x / 2);
			float maxX = range.center.x + (range.size.x / 2);
			float minZ = range.center.z + (-range.size.z / 2);
			float maxZ = range.center.z + (range.size.z / 2);
			transform.position = new Vector3(Random.Range(minX, maxX), 0, Random.Range(minZ, maxZ));
		}

		void UpdateStarColor () {
			var particleSystem = starEffect.GetComponent<ParticleSystem>();
			var particles = new ParticleSystem.Particle[particleSystem.particleCount];
			particleSystem.GetParticles(particles);
			for (int i = 0; i < particles.Length; i++) {
				// lifetime is the remaining time, so t falls from 1 to 0; with startLifetime 2 and
				// 0.5 left, t is 0.25 and the color sits a quarter of the way from clear toward
				// StarColor.
				float t = particles[i].lifetime / particles[i].startLifetime;
				particles[i].startColor = Color.Lerp(Color.clear, StarColor, t);
			}
			particleSystem.SetParticles(particles, particleSystem.particleCount);
		}

		void MoveBall () {
			var pos = transform.position;
			pos.y += ballSpeed;
			transform.position = pos;
		}

		void Explode () {
			// エフェクトを再生
			starEffect.GetComponent<ParticleSystem>().Play();
			smokeEffect.GetComponent<ParticleSystem>().Play();
			pieceEffect.GetComponent<ParticleSystem>().Play();
			isExplode = true;
		}

		bool IsFinishStarEffect () {
			// Requiring isExplode keeps the not-yet-played star system from ending the firework
			// while the ball is still rising.
			return (isExplode == true && starEffect.GetComponent<ParticleSystem>().IsAlive() == false);
		}
	}
}
