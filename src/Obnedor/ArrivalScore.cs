/*
 * Shows a score in a label and, once the alpha tween component is found disabled, runs the finish
 * callback and destroys its own object.
 */
using UnityEngine;
using System;

namespace Obnedor {
	public class ArrivalScore : MonoBehaviour {
		[SerializeField]
		UILabel scoreLabel;
		[SerializeField]
		TweenAlpha tweenAlpha;

		Action onFinished;

		public int Score {
			set {
				scoreLabel.text = value.ToString();
			}
		}
		public Action OnFinishAnim {
			set {
				onFinished = value;
			}
		}

		void Update () {
			if (tweenAlpha != null && tweenAlpha.enabled == false) {
				if (onFinished != null) onFinished();
				Destroy(gameObject);
			}
		}
	}
}
