/*
 * Menu button with a public click handler that forwards to the base CommonMenuButton click
 * behaviour.
 */
using UnityEngine;


namespace Obnedor {
	public class ShanghaiCommonMenuButton : CommonMenuButton {
		private ShanghaiSceneManager sceneManager;

		public void OnClickCommonMenuButton () {
			OnClickButton ();
		}

		protected override void OnClickButton () {
			base.OnClickButton ();
		}
	}
}
