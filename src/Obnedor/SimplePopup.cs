/*
 * Base popup built on a required UIWindow, which hides its contents until the open animation ends
 * and again before closing. Label properties write straight into the serialized labels, and
 * manager lookups are cached the first time they are used. Manual touch effects are turned off on
 * Start and turned back on at close when this is the last popup. The now-loading overlay shrinks
 * the popup to zero scale and holds the window's opening until it is hidden, and it is destroyed
 * along with the popup.
 */
using System;
using UnityEngine;

namespace Obnedor
{
	[RequireComponent(typeof(UIWindow))]
	public class SimplePopup :UIBase
	{
		[SerializeField] protected GameObject contents;
		[SerializeField] protected UILabel titleLabel;
		[SerializeField] protected UILabel bodyLabel;
		[SerializeField] protected UILabel buttonLabel;
		protected UIWindow window;
		protected GameObject nowloadingObject;
		protected Vector3 nowloadingStartScale = Vector3.one;

		private CommonManager _commonManager;
		private DataManager _dataManager;
		private AdManager _admanager;

		/// <summary>
		/// Looked up once and then cached. The data and ad managers below are resolved through this
		/// manager in the same way.
		/// </summary>
		protected CommonManager commonManager {
			get {
				if (_commonManager == null) {
					_commonManager = CommonManager.GetInstance ();
				}
				return _commonManager;
			}
		}

		protected DataManager dataManager {
			get {
				if (_dataManager == null) {
					_dataManager = commonManager.GetOptionManager<DataManager> ();
				}
				return _dataManager;
			}
		}

		protected AdManager admanager {
			get {
				if (_admanager == null) {
					_admanager = commonManager.GetOptionManager<AdManager> ();
				}
				return _admanager;
			}
		}

		protected ShanghaiStatus ShStatus 
		{
			get 
			{
				return dataManager.ShStatus;
			}
		}

		/// <summary>
		/// False when no overlay has been created yet, or when the overlay is inactive.
		/// </summary>
		public bool isShowNowLoading {
			get{ return nowloadingObject != null && nowloadingObject.activeSelf; }
		}

		public string Title {
			get{ return titleLabel.text; }
			set{ titleLabel.text = value;}
		}

		public string Body {
			get{ return bodyLabel.text;}
			set{ bodyLabel.text = value;}
		}

		/// <summary>
		/// Takes a localization key, not display text, and writes the looked-up string to the body.
		/// </summary>
		public string BodyKey {
			set{ bodyLabel.text = Localization.Get(value);}
		}

		public int BodyWidth {
			get { return bodyLabel.width; }
			set { bodyLabel.width = value; }
		}

		public int SpacingY {
			set { bodyLabel.spacingY = value; }
		}
		
		public Color Color {
			get { return bodyLabel.color; }
			set { bodyLabel.color = value; }
		}

		/// <summary>
		/// Changes only the local y position and leaves x and z untouched.
		/// </summary>
		public float PosY{
			get { return bodyLabel.transform.localPosition.y; }
			set {
				Vector3 pos = bodyLabel.transform.localPosition;
				pos.y = value;
				bodyLabel.transform.localPosition = pos;
			}
		}

		public int FontSize {
			get{ return bodyLabel.fontSize; }
			set{ bodyLabel.fontSize = value; }
		}

		public string Button {
			get { return buttonLabel.text; }
			set { buttonLabel.text = value; }
		}

		public System.Action OnOpenFinish {
			get;
			set;
		}

		public System.Action OnCloseFinish {
			get;
			set;
		}
		
		public System.Action OnPause {
			get;
			set;
		}
		
		public System.Action OnRestart {
			get;
			set;
		}

		/// <summary>
		/// Contents stay hidden until onOpenFinish fires, and only then is OnOpenFinish invoked.
		/// </summary>
		protected virtual void Start(){
			if (contents != null) {
				contents.SetActive (false);
			}
			SetManualTouchEffect (false);
			window = GetComponent<UIWindow> ();
			window.onOpenFinish += delegate(GameObject obj) {
				if (contents != null) {
					contents.SetActive (true);
				}
				if (OnOpenFinish != null) {
					OnOpenFinish ();
				}
			};
		}

		/// <summary>
		/// OnCloseFinish is read when the close animation ends, so callers can assign it just
		/// before calling this method.
		/// </summary>
		public virtual void OnClose(){
			if (contents != null) {
				contents.SetActive (false);
			}
			RestoreManualTouchEffect ();
			UIWindow window = GetComponent<UIWindow> ();
			window.onCloseFinish += delegate(GameObject obj) {
				if (OnCloseFinish != null) {
					OnCloseFinish ();
				}
			};
			window.Close ();
		}

		void OnApplicationPause (bool pause)
		{

			if (pause) {
				if (OnPause != null) {
					this.OnPause ();
				}
			} else {
				if (OnRestart != null) {
					this.OnRestart ();
				}
			}
		}
		
		private void SetManualTouchEffect(bool isManual){
			CommonManager manager = CommonManager.GetInstance();
			TouchEffectManager touchEffectManager = manager.TouchEffectManager;
			touchEffectManager.IsManual = isManual;
		}

		/// <summary>
		/// Touch effects go back to manual only in a ShanghaiSceneManager scene when the popup root
		/// has exactly one child.
		/// </summary>
		protected void RestoreManualTouchEffect(){
			SceneBase manager = ShanghaiTools.FindObject<SceneBase>();
			if(manager is ShanghaiSceneManager){
				var popupRoot = CommonManager.GetInstance().popupRoot;
				if(popupRoot.transform.childCount == 1){
					SetManualTouchEffect (true);
				}
			}
		}
		
		/// <summary>
		/// The current scale is saved before it is zeroed, so HideNowloading can restore it.
		/// Calling Hide without an earlier Show resets the scale to Vector3.one.
		/// </summary>
		protected void ShowNowLoading(bool stopOpen = true,bool contentHide = true){
			if (nowloadingObject == null) {
				// The overlay is created under the parent transform, not under this object, so it
				// is not a child of the popup.
				nowloadingObject = ShanghaiTools.CreateFromResourcePrefabInParent ("Prefabs/UI/NowLoadingDisplay", trans.parent.gameObject);
			}
			if (window == null) {
				window = GetComponent<UIWindow> ();
			}
			nowloadingStartScale = scale;
			if (contentHide) {
				scale = Vector3.zero;
			}
			window.IsStopOpen = stopOpen;
			nowloadingObject.SetActive(true);
		}

		protected void HideNowloading(){
			if (nowloadingObject != null) {
				nowloadingObject.SetActive (false);
			}
			scale = nowloadingStartScale;
			if (window == null) {
				window = GetComponent<UIWindow> ();
			}
			window.IsStopOpen = false;
			window.Play ();
		}

		/// <summary>
		/// The overlay is not a child of the popup, so it has to be destroyed here or it would
		/// remain in the scene.
		/// </summary>
		protected virtual void OnDestroy(){
			DeleteNowLoading ();
		}

		public virtual void DeleteNowLoading(){
			if (nowloadingObject != null) {
				GameObject.Destroy (nowloadingObject);
			}
			nowloadingObject = null;
		}
	}
}
