/*
 * Loads the Survival backdrop. It always loads the tower survival scene additively and waits one
 * fixed update at a time, even when 3D is off. With 3D on it loads the ModelBgSurvivalScene model
 * and makes that scene the active one; on a continued game it moves the model to the Move state
 * for the current round. With 3D off, the serialized stage_bg_bh texture becomes the 2D
 * background.
 */
using System.Collections;
using UnityEngine;
using Shanghai;
using UnityEngine.SceneManagement;

namespace Obnedor
{
	public class GameControllerLoadModelBGSurvival : GameControllerLoadModelBGBase
	{
		private GameParameterSurvival gp
		{
			get
			{
				return gameParameter as GameParameterSurvival;
			}
		}

		private SurvivalShanghaiSceneManager scene
		{
			get
			{
				return sceneBase as SurvivalShanghaiSceneManager;
			}
		}

		[SerializeField]
		private Texture2D stage_bg_bh;

		public override IEnumerator LoadModelBG ()
		{
			Background.gameObject.SetActive (!this.isEnable3d);
			gameParameter.IsFinishLoadModelBg = false;
			SceneLoader sceneLoadBg = SceneLoader.Create ("ns_bg_tower_survival", SceneLoader.LoadType.Additive);
			bool isFinishLoadScene = false;
			sceneLoadBg.onFinished += delegate{
				isFinishLoadScene = true;
			};
			while (!isFinishLoadScene) {
				yield return new WaitForFixedUpdate ();
			}
			bool isFinishLoadModel = false;
			this.modelBg = ShanghaiTools.FindObject<ModelBgSurvivalScene> ();
			if (isEnable3d) {
				if (this.modelBg != null) {
					this.modelBg.Load (delegate {
						isFinishLoadModel = true;
					});
					while (!isFinishLoadModel) {
						yield return new WaitForFixedUpdate ();
					}
					if (isContinue) {
						(this.modelBg as ModelBgSurvivalScene).SetSceneState (ModelBgSurvivalScene.SurvivalSceneState.Move, scene.Round);
					}
				}
				// The texture reference is dropped on the 3D path, where the 2D Background is
				// inactive.
				stage_bg_bh = null;
				SceneManager.SetActiveScene (SceneManager.GetSceneByName ("ns_bg_tower_survival"));
				if (!isContinue) {
					scene.OpenSurvivalHelpPopup ();
				}
			} else {
				Background.mainTexture = this.stage_bg_bh;
			}
			if (isContinue) {
				StartCoroutine (sceneBase.ShowSeltaroView (false));
			}
			gameParameter.IsFinishLoadModelBg = true;
			yield break;
		}
	}
}
