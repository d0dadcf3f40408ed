/*
 * Loads the Blackhole mode backdrop as a coroutine. With 3D enabled it additively loads one
 * background scene, finds its model and waits for the model's Load callback; with 3D off it
 * fetches one texture for the 2D Background. IsFinishLoadModelBg on the shared game parameter
 * stays false for the whole load and becomes true only at the end, so other code can poll it.
 */
using System.Collections;
using UnityEngine;
using Shanghai;

namespace Obnedor
{
	public class GameControllerLoadModelBGBlackhole : GameControllerLoadModelBGBase
	{
		private GameParameterBlackhole gp
		{
			get
			{
				return gameParameter as GameParameterBlackhole;
			}
		}

		private Unlimited_ShanghaiSceneManager scene
		{
			get
			{
				return sceneBase as Unlimited_ShanghaiSceneManager;
			}
		}

		public override IEnumerator LoadModelBG()
		{
			// The 2D Background is active only when 3D is off, so the two backdrops are never
			// shown together.
			Background.gameObject.SetActive(!this.isEnable3d);
			gameParameter.IsFinishLoadModelBg = false;
			if (this.isEnable3d)
			{
				SceneLoader sceneLoadBg = SceneLoader.Create("ns_bg_bh_all", SceneLoader.LoadType.Additive);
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
				if (this.modelBg != null)
				{
					this.modelBg.Load(delegate
					{
						isFinishLoadModel = true;
					});
					while (!isFinishLoadModel)
					{
						yield return new WaitForFixedUpdate();
					}
					// On a continued game the intro animation is played and skipped at once; on a
					// fresh game the prefecture popup opens when the animation finishes.
					if (this.isContinue)
					{
						this.modelBg.PlayAnim();
						this.modelBg.SkipAnim();
					}
					else
					{
						if (this.isEnable3d) {
							this.modelBg.OnFinishAnimEvent = delegate() { this.scene.OpenPrefecturePopup();};
						} 
						else {
							this.modelBg.PlayAnim();
							this.modelBg.SkipAnim();
						} 
					}
				}
			}
			else
			{
				Texture bg = null;
				bool isLoading = Shanghai.ResourceManager.LoadTexture("stage_bg_bh", "stage_bg_bh", (tex) => {
					bg = tex;
				});
				// Waits until the texture callback has delivered a non-null texture, unless the load
				// could not start (no bundle), when the callback never comes.
				yield return new WaitWhile(()=>isLoading && bg == null);
				Background.mainTexture = bg;
			}
			if (isContinue) {
				StartCoroutine (sceneBase.ShowSeltaroView(false));
			}
			gameParameter.IsFinishLoadModelBg = true;
		}
	}
}
