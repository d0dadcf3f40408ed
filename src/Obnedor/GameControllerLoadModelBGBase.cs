/*
 * Base for controllers that load a model background: its properties read and write the stage data,
 * model, continue flag and download progress held on the shared game parameters.
 * CreateDownloadProgress adds a progress bar to the fade overlay while a file download runs, and
 * OnUpdateFileDownloading feeds it. LoadModelBG is a hook that does nothing unless overridden.
 */
using UnityEngine;
using System.Collections;
using Shanghai;

namespace Obnedor {
	public abstract class GameControllerLoadModelBGBase : GameControllerBase {
		[SerializeField]public UITexture Background;

		protected bool isEnable3d { 
			get {
				return OptionManager.Instance.Is3dView;
			} 
		}
		protected StageDataColumn stageData { 
			get {
				return gameParameter.CurrentStageData;
			}
			set {
				gameParameter.CurrentStageData = value;
			}
		}

		// モデルのクラス
		protected ModelBgSceneBase modelBg {
			get {
				return gameParameter.ModelBg;
			}
			set {
				gameParameter.ModelBg = value;
			}
		}
		protected bool isContinue {
			get {
				return gameParameter.IsContinue;
			}
			set {
				gameParameter.IsContinue = value;
			}
		}

		protected AssetBundleDownloadProgress progress {
			get {
				return gameParameter.Progress;
			}
			set {
				gameParameter.Progress = value;
			}
		}
		
		/// <summary>
		/// Returns null unless a file download is running and the first UIPanel found under the
		/// fade root is named "Panel"; the bar is placed 160 units below the panel's centre and
		/// updated once at once.
		/// </summary>
		public AssetBundleDownloadProgress CreateDownloadProgress() {
			AssetBundleDownloadProgress progress = null;
			if (Shanghai.FileDownLoader.isLoading) {
				GameObject fadeRootPanel = commonManager.fadeInOutRoot;
				if (fadeRootPanel != null) {
					UIPanel panel = fadeRootPanel.GetComponentInChildren<UIPanel>();
					if (panel != null && panel.name.Equals("Panel")) {
						progress = ShanghaiTools.CreateFromResourcePrefabInParent<AssetBundleDownloadProgress>(
							"Prefabs/UI/ViewParts/AssetBundleDonwloadProgressForMainGame"
							, panel.gameObject);
						progress.transform.localPosition = new Vector3(0, -160, 0);
						progress.onUpdateProgress = OnUpdateFileDownloading;
						progress.OnUpdate();
					}
				}
			}

			return progress;
		}

		/// <summary>
		/// File download progress wins over asset bundle progress; with neither loading it reports
		/// 1, meaning complete.
		/// </summary>
		protected float OnUpdateFileDownloading() {
			if (Shanghai.FileDownLoader.isLoading) {
				return Shanghai.FileDownLoader.currentProgress;
			} else if (Shanghai.AssetBundleLoader.isLoading) {
				return Shanghai.AssetBundleLoader.currentProgress;
			} 
			return 1;
		}

		/// <summary>
		/// モデル読み込み処理
		/// </summary>
		public virtual IEnumerator LoadModelBG() {
			yield break;
		}


	}
}
