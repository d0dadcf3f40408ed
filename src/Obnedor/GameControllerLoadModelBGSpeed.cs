/*
 * Loads the Speed mode backdrop. In 3D this is a stone scene whose model supplies the shaken
 * camera object and the camera animation; in 2D it is four textures handed to
 * BackGround2DController. After either path, BackGroundInitialize binds the camera animation or
 * the texture cycle to gp.RoundTimer. IsFinishLoadModelBg stays false until the end, after the
 * help popup or the seltaro view has been triggered.
 */
using System.Collections;
using UnityEngine;
using Shanghai;

namespace Obnedor
{
	public class GameControllerLoadModelBGSpeed : GameControllerLoadModelBGBase
	{
		private GameParameterSpeed gp
		{
			get
			{
				return gameParameter as GameParameterSpeed;
			}
		}

		private Speed_ShanghaiSceneManager scene
		{
			get
			{
				return sceneBase as Speed_ShanghaiSceneManager;
			}
		}

		/// <summary>
		/// Filled in the order morning, noon, evening, night; BackGroundInitialize uses the array
		/// only when it has at least four slots.
		/// </summary>
		private Texture2D[] bgTextures;

		/// <summary>
		/// 2D背景のコントローラー
		/// </summary>
		public BackGround2DController BackgroundController;

		public override IEnumerator LoadModelBG()
		{
			BackgroundController.gameObject.SetActive(!this.isEnable3d);
			gameParameter.IsFinishLoadModelBg = false;
			if (this.isEnable3d)
			{
				SceneLoader sceneLoadBg = SceneLoader.Create("ns_bg_stone_all", SceneLoader.LoadType.Additive);
				bool isFinishLoadScene = false;
				sceneLoadBg.onFinished += delegate
				{
					isFinishLoadScene = true;
				};
				while (!isFinishLoadScene)
				{
					yield return null;
				}
				bool isFinishLoadModel = false;
				this.modelBg = ShanghaiTools.FindObject<ModelBgSceneBase>();
				// Sets the scene's ambient light to mid grey for the stone model.
				RenderSettings.ambientLight = new Color(0.5f, 0.5f, 0.5f);
				if (this.modelBg != null)
				{
					TimeAttackModel timeAttackModel = this.modelBg.GetComponent<TimeAttackModel>();
					gp.ShakedObject = timeAttackModel.GetShakedCamera();
					gp.CameraAnimation = timeAttackModel.GetCameraAnimation();
					this.modelBg.Load(delegate
					{
						isFinishLoadModel = true;
					});
					if (this.progress == null)
					{
						this.progress = this.CreateDownloadProgress();
					}
					while (!isFinishLoadModel)
					{
						yield return null;
					}
					this.modelBg.PlayAnim();
					this.modelBg.SkipAnim();
				}
			}
			else
			{
				bgTextures = new Texture2D[4];
				bool isFinishLoadTexture = false;
				string bundleName = Shanghai.ResourceManager.NormalizeBundleName ("stage_bg_stone");
				Shanghai.ResourceManager.LoadTexture(bundleName, "Back_Morning", (Texture texture) => {
					bgTextures[0] = texture as Texture2D;
				});
				Shanghai.ResourceManager.LoadTexture(bundleName, "Back_Noon", (Texture texture) => {
					bgTextures[1] = texture as Texture2D;
				});
				Shanghai.ResourceManager.LoadTexture(bundleName, "Back_Evening", (Texture texture) => {
					bgTextures[2] = texture as Texture2D;
				});
				// The wait below follows only the Back_Night callback; if that load does not
				// start, the wait is skipped.
				bool load = Shanghai.ResourceManager.LoadTexture(bundleName, "Back_Night", (Texture texture) => {
					bgTextures[3] = texture as Texture2D;
					isFinishLoadTexture = true;
				});
				if (!load) {
					isFinishLoadTexture = true;
				}
				if (this.progress == null)
				{
					this.progress = this.CreateDownloadProgress();
				}
				while (!isFinishLoadTexture)
				{
					yield return null;
				}
			}
			BackGroundInitialize();

			// In 2D, or when the 3D model gave no shaken object, shake effects fall back to the 2D
			// background controller's object.
			if (!isEnable3d || gp.ShakedObject == null)
			{
				gp.ShakedObject = BackgroundController.gameObject;
			}

			if (isContinue) {
				StartCoroutine (sceneBase.ShowSeltaroView(false));
			}
			if (!isContinue)
			{
				scene.OpenSpeedHelpPopup();
			}
			gameParameter.IsFinishLoadModelBg = true;
			yield break;
		}

		public void BackGroundInitialize()
		{
			bool is3dView = OptionManager.Instance.Is3dView;
			if (is3dView && gp.CameraAnimation != null)
			{
				gp.CameraAnimation.Initialize(gp.RoundTimer);
			}
			if (!is3dView && BackgroundController != null && this.bgTextures != null && this.bgTextures.Length >= 4)
			{
				// Each of the four textures gets a duration of 15 and a loop count of 3.
				float[] duration = new float[]
				{
					15f,
					15f,
					15f,
					15f
				};
				float[] roopCount = new float[]
				{
					3f,
					3f,
					3f,
					3f
				};
				BackgroundController.Initialize(bgTextures, duration, roopCount, gp.RoundTimer);
			}
		}
	}
}
