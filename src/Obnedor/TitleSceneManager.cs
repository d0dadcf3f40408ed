using System.Collections;
using UnityEngine;

namespace Obnedor
{
	/// <summary>
	/// タイトルのシーン管理.
	/// 通常・ハードはステージ選択へ（中断データがあれば再開確認）、彩はイベント選択へ。
	/// </summary>
	public class TitleSceneManager : SceneBase
	{
		[SerializeField]
		private TitleMainMenuManager mainMenu;

		[SerializeField]
		private GameObject touchBlocker;

		/// <summary>
		/// 遷移の前にアセットバンドルを読み込むか（デバッグツールで見る）
		/// </summary>
		[SerializeField]
		private bool isAssetBundlePreLoad;

		private bool isFinishDirection;

		private bool isSceneChanging;

		private IEnumerator Start()
		{
			// Stage select's failed sync leaves a flag under this key; the resume popup needs it free.
			commonManager.RemoveNextSceneParam(NextSceneParamKey.StageData);

			if (!this.isFinishDirection && this.touchBlocker != null)
			{
				this.touchBlocker.SetActive(true);
			}
			commonManager.TouchEffectManager.IsManual = false;
			this.bgmManager.StartBGM(BGMManager.BGMType.StageSelect, true, true);

			this.mainMenu.Init(this);

			yield return StartCoroutine(FadeIn());

			// A hand-over issued on this device (HandOverPopup) shows its code until it is taken over.
			string handOverCode = PlayerPrefsManager.GetExecuteHandoverCode();
			if (!string.IsNullOrEmpty(handOverCode))
			{
				PopupUtil.CreatePopup<HandOveringPopup>(true, true).HandOverCode = handOverCode;
			}
		}

		/// <summary>
		/// 開始演出が終わった（またはスキップされた）らメニューを触れるようにする
		/// </summary>
		public void FinishDirection()
		{
			this.isFinishDirection = true;
			if (this.touchBlocker != null)
			{
				this.touchBlocker.SetActive(false);
			}

			var tutorial = GetComponent<TutorialTitle>();
			if (tutorial != null && !PlayerPrefsManager.IsFinishTutorial(PlayerPrefsManager.TutorialType.Title))
			{
				tutorial.enabled = true;
			}
		}

		/// <summary>
		/// 通常・ハード：中断データがあれば再開確認、なければステージ選択へ
		/// </summary>
		public void OnClickDisplay()
		{
			if (this.isSceneChanging)
			{
				return;
			}

			// ContinueJson follows IsHard, which the menu has just set.
			if (this.dataManager.ContinueJson != null)
			{
				PopupUtil.CreatePopup<ConfirmRestartGamePopup>(true, true);
			}
			else
			{
				TrySceneChange("StageSelectVer2");
			}
		}

		/// <summary>
		/// 彩：イベント選択へ（戻り先はタイトル）
		/// </summary>
		public void OnBlackholeSelect()
		{
			if (this.isSceneChanging)
			{
				return;
			}
			commonManager.AddNextSceneParam(NextSceneParamKey.BlackholeBackScene, "Title", true);
			TrySceneChange("BlackholeSelect");
		}

		public bool GetAssetBundlePreLoadFlg()
		{
			return this.isAssetBundlePreLoad;
		}

		/// <summary>
		/// 一度だけ遷移する。先読みが有効で読み込みが要るときはアセットバンドル読み込みを挟む。
		/// </summary>
		public void TrySceneChange(string sceneName)
		{
			if (this.isSceneChanging)
			{
				return;
			}
			this.isSceneChanging = true;

			if (this.isAssetBundlePreLoad && AssetBundleManager.Instance.IsNeedLoad())
			{
				commonManager.AddNextSceneParam(NextSceneParamKey.NextScene, sceneName, true);
				SceneChange("LoadAssetBundle");
			}
			else
			{
				SceneChange(sceneName);
			}
		}
	}
}
