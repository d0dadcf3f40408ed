/*
 * Drives a download progress bar. While IsUpdated is set, each frame adds AssetBundleManager's
 * progress on the current file to FinishCount and divides by AllFileCount. When the bar reaches 1,
 * it shows the localized "loading" text and clears IsUpdated, which stops further updates.
 */
using UnityEngine;

namespace Obnedor
{
	public class LoadAssetBundleView : MonoBehaviour {

		private AssetBundleManager assetBundleManager;

		[SerializeField]
		UISlider progressBar;

		[SerializeField]
		UILabel messageLabel;

		public float FinishCount {
			get;
			set;
		}

		public float AllFileCount {
			get;
			set;
		}

		public bool IsUpdated {
			get;
			set;
		}

		const float ADD_PROGRESS_BAR_VALUE = 0.0075f;

		// Use this for initialization
		void Awake () {
			assetBundleManager = AssetBundleManager.Instance;
		}

		// Update is called once per frame
		void Update () {
			if (!IsUpdated) {
				return;
			}

			try {
				float rate = 0;

				// D/Lの進捗
				rate = (assetBundleManager.Progress + FinishCount) / AllFileCount;
				
				progressBar.value = rate;
				
				if(progressBar.value == 1) {
					messageLabel.text = Localization.Get("loading");
					IsUpdated = false;
				}

			}
			catch (System.DivideByZeroException) {

			}
		}

	}
}
