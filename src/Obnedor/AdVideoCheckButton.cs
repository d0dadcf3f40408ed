/*
 * Holds an ad-video button. ui exposes the button, and Init refreshes its localized text and picks
 * the animation component.
 */
using UnityEngine;


namespace Obnedor {
	public class AdVideoCheckButton : MonoBehaviour {
		public SimpleButton button;
		public UISpriteAnimationLoop anim;
		[SerializeField]
		UILocalize2 localize;
		



		public UIBase ui {
			get {
				return button;
			}
		}


		public void Init( System.Action onClick ) {

			localize.OnLocalize();

			// Only direct children are scanned. The first active child that has a
			// UISpriteAnimationLoop wins. If no active child has one, anim ends up null, and with
			// no active children it keeps its earlier value.
			foreach ( Transform t in transform ) {

				if( t.gameObject.activeSelf ) {
					anim = t.GetComponent<UISpriteAnimationLoop>();

					if ( anim ) {
						break;
					}

				}

			}

		}

	}
}
