/*
 * Adds falling light particles to the main stage-clear popup once its open animation finishes.
 * Start records the template's local y as the spawn height and its negation as the despawn height.
 * Each frame, Update moves a spawn x along a sine wave of amplitude 700. It spawns a copy of the
 * template there when the counter check passes and x lies strictly between -600 and 600. It then
 * moves every live particle down at its own speed and destroys it below the despawn height.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using MiniJSON;

namespace Obnedor
{
	/// <summary>
	/// メインステージクリアポップアップ.
	/// </summary>
	public class NormalStageClearPopup : MainStageClearPopup
	{
		[SerializeField]
		private GameObject particleParent;

		[SerializeField]
		private GameObject particleLights;

		[SerializeField]
		private Gradient grad;

		[SerializeField]
		private Vector2 randomRot;

		[SerializeField]
		private Vector2 randomScale;

		[SerializeField]
		private float fallSpeed = 1.0f;

		private List<ParticleObject> particleArray = new List<ParticleObject>();
		private int temp;
		private float deg;
		private float py = int.MinValue;
		private bool particleStartFlag;
		private float endPy;

		/// <summary>
		/// 初期化.
		/// </summary>
		protected override void Start()
		{
			base.Start();
			
			py = particleLights.transform.localPosition.y;
			// For example, a template at y 400 spawns at 400 and despawns below -400.
			endPy = py * -1;
		}
		
		/// <summary>
		/// 更新.
		/// </summary>
		void Update ()
		{
			float t = Time.deltaTime;
			float xPos = Mathf.Sin(Mathf.Deg2Rad * deg) * 700;
			// 80 degrees per second, so a full sine sweep takes 4.5 seconds.
			deg += 80 * t;
			temp += (int)t * 1000;
			
			if(temp%20 == 0 && xPos > -600 && xPos < 600 && particleStartFlag)
				setParticle(xPos);
			
			// Iterates over a copy because particles are removed from particleArray inside the
			// loop.
			new List<ParticleObject>(particleArray).ForEach(x => {
				x._pos.y -= x.randPosition * t * fallSpeed;
				x.trans.localPosition = x._pos;
				if(x._pos.y < endPy)
				{
					NGUITools.Destroy(x._GO.gameObject);
					particleArray.Remove(x);
				}
			});
		}
		
		/// <summary>
		/// ポップアップ表示アニメーションが完了した時の処理.
		/// </summary>
		public override void CallAnimationFinish()
		{
			base.CallAnimationFinish();
			
			// Spawning waits for this flag, so no particles appear during the open animation.
			particleStartFlag = true;
		}

		private void setParticle(float x)
		{
			GameObject _GO = particleParent.AddChild(particleLights);
			// Spawn x jitters by -10 to 10, since the int Range upper bound is exclusive. The z
			// position is fixed at 1.
			ParticleObject pObj = new ParticleObject(_GO,
			                                         new Vector3(x + UnityEngine.Random.Range(-10,11),py,1),
			                                         grad.Evaluate(UnityEngine.Random.Range(0.0f,1.0f)),
			                                         grad.Evaluate(UnityEngine.Random.Range(0.0f,1.0f)));
			pObj.trans.localPosition = pObj._pos;
			pObj.trans.localEulerAngles = new Vector3(0,0,UnityEngine.Random.Range(randomRot.x,randomRot.y));
			float _scale = UnityEngine.Random.Range(randomScale.x, randomScale.y);
			pObj.trans.localScale = new Vector3(_scale,_scale,_scale);
			
			particleArray.Add(pObj);
		}

		private class ParticleObject
		{
			public Vector3 _pos;
			public Transform trans;
			public float randPosition;
			public TweenColor tc;
			public GameObject _GO;
			
			public ParticleObject(GameObject obj, Vector3 pos, Color from, Color to)
			{
				_GO = obj;
				_pos = pos;
				// An integer speed of 40 to 79, multiplied in Update by deltaTime and fallSpeed.
				randPosition = UnityEngine.Random.Range(40,80);
				tc = _GO.GetComponent<TweenColor>();
				// The color tween is optional; when present it runs between two random gradient
				// samples.
				if (tc)
				{
					tc.from = from;
					tc.to = to;
					tc.PlayForward();
				}
				
				trans = _GO.transform;
				
				_GO.SetActive(true);
			}
		}
	}
}
