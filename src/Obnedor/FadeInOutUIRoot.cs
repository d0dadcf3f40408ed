using UnityEngine;

namespace Obnedor {
	/// <summary>
	/// Root of the fade UI; it survives scene loads and ignores input so touches reach the screens
	/// below.
	/// </summary>
	public class FadeInOutUIRoot : MonoBehaviour {

		[SerializeField]
		Camera myCamera;

		/// <summary>
		/// カメラを取得するプロパティ.
		/// </summary>
		public Camera MyCamera { 
			get { return myCamera; }
		}
			

		/// <summary>
		/// 生成時の処理
		/// </summary>
		private void Awake() {
			DontDestroyOnLoad(gameObject);
		}
		
		/// <summary>
		/// 最初のフレームで行う処理
		/// </summary>
		private void Start() {	
			Setup();
		}
		
		/// <summary>
		/// UIの状態をセットアップする
		/// </summary>
		public void Setup() {

			UICamera uicamera = GetComponentInChildren<UICamera>();
			// Turning off touch and mouse stops the veil from swallowing clicks meant for other
			// UI.
			uicamera.useTouch = false;
			uicamera.useMouse = false;
		}

	}

}
