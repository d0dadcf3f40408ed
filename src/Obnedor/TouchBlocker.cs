/*
 * A reference-counted touch blocker. Each enable raises the count and shows the blocking sprite,
 * and each disable lowers it. The sprite hides only when the count reaches zero, and the count
 * never drops below zero, so extra disables do no harm. Every change is logged.
 */
using UnityEngine;

namespace Obnedor {
	public class TouchBlocker : MonoBehaviour {
		[SerializeField]
		private GameObject sprite;

		private int _refCount;

		private int refCount {
			get {
				return _refCount;
			}
			set {
				_refCount = value; 
				Debug.Log ("<color=green>refCount = " + _refCount + "</color>");
			}
		}

		public void SetEnable( bool isEnabled ) {

			if ( isEnabled ) {

				refCount++;
				sprite.SetActive( true );

			} else {

				refCount = refCount - 1;

				if ( refCount < 0 ) {
					refCount = 0;
				}

				if ( refCount == 0 ) {
					sprite.SetActive( false );
				}

			}	
		}

	}
}
