/*
 * Base clear popup that stores the stage data and result, plays the score board animation and goes
 * to stage select through a result popup.
 */
using UnityEngine;

namespace Obnedor
{
	public class StageClearPopup : SimplePopup
	{
		[SerializeField] protected ScoreBoard scoreBoard;
		protected bool isFinishCommunication = false; 
		protected bool isPushButton = false;

		protected bool isFinishStageInfo = false;
		protected StageDataColumn stageData;

		/// <summary>
		/// Keeps the stage data for subclasses and gives the result to the score board before the
		/// animation plays.
		/// </summary>
		public virtual void GameScore(ClearResultData clearResult, StageDataColumn stageData){
			this.stageData = stageData;
			scoreBoard.ClearResultData = clearResult;
		}
		public virtual void CallAnimationFinish(){
			scoreBoard.gameObject.SetActive (true);
			scoreBoard.PlayScoreAnimation ();
		}

		protected void OnClickDisplay(){
			scoreBoard.SkipAnimation ();
		}

		protected void OpenClearResultPopup ()
		{
			ClearResultPopup popup = PopupUtil.CreatePopup<ClearResultPopup> (true, true);
			popup.ClearResult = scoreBoard.ClearResultData;
			// When the result popup closes, this popup closes too, and only after its own close
			// animation does the scene change.
			popup.OnCloseFinish = delegate() {
				OnCloseFinish = delegate() {
					ToStageSelectScene();
				};
				base.OnClose();
			};
		}

		protected void ToStageSelectScene ()
		{
			ShanghaiSceneManager scene = ShanghaiTools.FindObject<ShanghaiSceneManager> ();
			AssetBundleManager abm = AssetBundleManager.Instance;
			// When asset bundles still need to load, the loading scene opens and the next-scene
			// parameter names stage select as the target.
			if (abm.IsNeedLoad ()) {
				CommonManager manager = CommonManager.GetInstance ();
				scene.SceneChange ("LoadAssetBundle", true, null);
				manager.nextSceneParm.Add (NextSceneParamKey.NextScene, "StageSelectVer2");
			} else {
				scene.GotoStageSelect ();
			}
		}
	}
}
