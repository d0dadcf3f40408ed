/*
 * Base for per-scene game controllers: Init stores the scene and parameters, and the protected
 * properties forward to the scene's manager, tile display list and status data. The common and
 * data managers are fetched on first access and cached. The scene checks test the scene's runtime
 * type.
 */
using UnityEngine;
using System.Collections.Generic;
using ShanghaiLib;

namespace Obnedor {
	public abstract class GameControllerBase : MonoBehaviour {
		CommonManager _commonManager = null;
		protected CommonManager commonManager {
			get {
				if (_commonManager == null) {
					_commonManager = CommonManager.GetInstance();
				}
				return _commonManager;
			}
			private set {
				_commonManager = value;
			}
		}
		private DataManager _dataManager = null;
		protected DataManager dataManager {
			get {
				if (_dataManager == null) {
					_dataManager = commonManager.GetOptionManager<DataManager>();
				}
				return _dataManager;
			}
		}
		protected ShanghaiStatus ShStatus { 
			get { 
				return dataManager.ShStatus; 
			} 
		}
		
		/// SceneBase
		protected ShanghaiSceneBase sceneBase;
		/// GameParameter
		protected GameParameterBase gameParameter;

		/// ShanghaiManager
		protected ShanghaiManager sm { get { return sceneBase.sm; } }
		/// seltaroDisplay
		protected List<SeltaroDisplayObject> hdoList { get { return sceneBase.hdoList; } }
		/// <summary>
		/// Like sm and hdoList, this reads through sceneBase and so needs Init to have run.
		/// </summary>
		protected List<SeltaroObject> seltaroList { get { return sm.seltaroList; } }

		/// <summary>
		/// Each check matches the class with the is operator, so a subclass of that scene also
		/// passes.
		/// </summary>
		protected bool IsConstellationScene { 
			get {
				return sceneBase is ShanghaiSceneManager;
			} 
		}
		protected bool IsBlackholeScene {
			get {
				return sceneBase is Unlimited_ShanghaiSceneManager;
			}
		}
		protected bool IsSurvivalScene {
			get {
				return sceneBase is SurvivalShanghaiSceneManager;
			}
		}
		protected bool IsSpeedScene {
			get {
				return sceneBase is Speed_ShanghaiSceneManager;
			}
		}
		/// <summary>
		/// シーンの初期化
		/// </summary>
		/// <param name="sceneBase">Scene base.</param>
		public virtual void Init (ShanghaiSceneBase sceneBase, GameParameterBase gameParameter) {
			this.sceneBase = sceneBase;
			Debug.Log("SceneBase:" + sceneBase);
			this.gameParameter = gameParameter;
		}

	}
}
