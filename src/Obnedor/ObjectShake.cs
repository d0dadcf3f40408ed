/*
 * Shakes a GameObject's local position. CreateObjectShake reuses an existing ObjectShake or adds
 * one and calls Initialize, which disables it and builds a Wiggler that records the current local
 * position as rest. Shake enables the component and restarts the Wiggler. Each frame the Wiggler
 * moves the target between rest minus power and rest plus power, optionally shrinking that range.
 * When the Wiggler's time is up, the component calls the optional callback and disables itself.
 */
using UnityEngine;
using Obnedor;

namespace Obnedor
{
	public class ObjectShake : MonoBehaviour
	{
		private bool isPlaying;

		private UnityEngine.Events.UnityAction onFinished;

		private Wiggler wiggler;

		void Update ()
		{
			if (wiggler.Update(Time.deltaTime))
			{
				OnFinished();
			}
		}

		public void Initialize ()
		{
			enabled = false;
			// The rest position is captured only here, so moving the object later does not change
			// where shakes centre or end.
			wiggler = new Wiggler(transform);
		}

		public void Shake (float time, int times, Vector3 power, bool decrement = false, Wiggler.Dir dir = Wiggler.Dir.Foward, UnityEngine.Events.UnityAction onFinished = null)
		{
			enabled = true;
			// The Wiggler takes dir before decrement, the reverse of Shake's own parameter order.
			wiggler.Initialize (time, times, power, dir, decrement);
			this.onFinished = onFinished;
		}

		public void SetDecrementMultiplier(float decrementMultiplier)
		{
			wiggler.DecrementMultiplier = decrementMultiplier;
		}

		public static ObjectShake CreateObjectShake (GameObject shakedObject)
		{
			ObjectShake sw = shakedObject.GetComponent<ObjectShake>();
			if (sw)
			{
				return sw;
			}

			ObjectShake objShake = shakedObject.AddComponent<ObjectShake>();
			objShake.Initialize();
			return objShake;
		}

		public void OnFinished()
		{
			if (onFinished != null)
			{
				onFinished();
			}
			enabled = false;
		}
	}

	/// <summary>
	/// オブジェクトを左右に揺らすクラス
	/// Transform の localPosition を操作します
	/// </summary>
	public class Wiggler
	{
		/// <summary>
		/// 中央位置
		/// </summary>
		private const float DefaultPosition = 0.5f;

		/// <summary>
		/// 揺らす対象の Transform
		/// </summary>
		private Transform target;

		/// <summary>
		/// 根本の位置覚え
		/// </summary>
		private Vector3 originalPosition;

		/// <summary>
		/// 動かす時間
		/// </summary>
		private float time;

		/// <summary>
		/// 動かす回数
		/// </summary>
		private int times;

		/// <summary>
		/// 揺らす最小位置
		/// </summary>
		private Vector3 minVec;

		/// <summary>
		/// 揺らす最大位置
		/// </summary>
		private Vector3 maxVec;

		/// <summary>
		/// だんだんと揺れを弱めるか
		/// </summary>
		private bool decrement;

		/// <summary>
		/// 時刻の計測用
		/// </summary>
		private float timeCount;

		private float decrementMultiplier;

		private Dir dir;

		public Wiggler (Transform target)
		{
			this.target = target;
			this.originalPosition = target.localPosition;
			this.decrementMultiplier = 0.9f;
		}

		public enum Dir
		{
			Foward = 1,
			Back = -1,
		}

		public float DecrementMultiplier
		{
			get
			{
				return decrementMultiplier;
			}

			set
			{
				// Values are clamped, so 1.5 becomes 1, which stops any shrinking.
				decrementMultiplier = Mathf.Clamp(value, 0, 1);
			}
		}

		public void Initialize (float time, int times, Vector3 power, Dir dir = Dir.Foward, bool decrement = false)
		{
			this.time       = time;
			this.times      = times;
			this.minVec     = originalPosition - power;
			this.maxVec     = originalPosition + power;
			this.decrement = decrement;
			this.timeCount  = 0;
			this.dir = dir;

			target.localPosition = Vector3.Lerp(minVec, maxVec, DefaultPosition);
		}

	    /// <summary>
		/// 経過した時間 × 全体の時間をもとに値を更新してゆく
		/// </summary>
		/// <param name="deltaTime"> 経過した時間 </param>
		public bool Update (float deltaTime)
		{
			timeCount += deltaTime;
			if (timeCount >= time)
			{
				// Ends on the midpoint of the bounds, which stays the rest position even after
				// shrinking.
				target.localPosition = Vector3.Lerp(minVec, maxVec, DefaultPosition);
				return true;
			}

			// With time 1 and times 4, oneTime is 0.25; at timeCount 0.0625 with a factor of 2, t
			// = 0.5 + 0.25 * 2 = 1, which lands on maxVec. The factor is drawn anew each frame.
			var oneTime = time / times;
			var t = (DefaultPosition + (timeCount / oneTime) * Random.Range(1.5f, 2f) * (int)dir);
			var pingPong = Mathf.PingPong(t, 1);
			target.localPosition = Vector3.Slerp(minVec, maxVec, pingPong);

			// The 0.4 to 0.5 window can hold over several frames in a row, and each of those
			// frames shrinks the range again.
			if (decrement)
			{
				// Multiplies each bound's offset from rest, so the midpoint stays at the rest position.
				if (pingPong > 0.4f && pingPong < 0.5f)
				{
					minVec = originalPosition + (minVec - originalPosition) * decrementMultiplier;
					maxVec = originalPosition + (maxVec - originalPosition) * decrementMultiplier;
				}
			}
			return false;
		}
	}
}
