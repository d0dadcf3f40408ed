/*
 * Speed mode parameters, adding a shaken object and a camera animation.
 */
using UnityEngine;

namespace Obnedor {
	public class GameParameterSpeed : GameParameterBase {
		public	GameObject ShakedObject				{ get; set; }
		public	CameraAnimation CameraAnimation		{ get; set; }	// [スピード]
	}
}
