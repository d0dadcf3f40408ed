/*
 * Loads the Constellation mode backdrop, choosing between a normal stage and a boss stage from the
 * current stage data. Normal stages map the stage number to one of eight scene or texture
 * backgrounds. Boss stages load a boss animation prefab or a separate boss scene. In 3D, scene
 * loads go through SceneLoader callbacks that clear IsFinishLoadModelBg and set it again when
 * loading completes. LoadModelBG then polls that flag and the model's isLoadFinish before it
 * removes the download progress display.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Shanghai;

namespace Obnedor
{
	public class GameControllerLoadModelBGConstellation : GameControllerLoadModelBGBase
	{
		private GameParameterConstellation gp
		{
			get
			{
				return gameParameter as GameParameterConstellation;
			}
		}

		[SerializeField]
		public UITexture BossBgWrapper;

		[SerializeField]
		protected GameObject BossAnimationRoot;

		[SerializeField]
		private GameObject ScoreActivity;

		/// <summary>
		/// The boss properties read and write state held on the GameParameterConstellation, not on
		/// this component.
		/// </summary>
		private List<StageDataColumn> BossDataColumn
		{
			get
			{
				return this.gp.BossDataColumn;
			}
			set
			{
				this.gp.BossDataColumn = value;
			}
		}

		private BossAnimationControl BossAnimation
		{
			get
			{
				return this.gp.BossAnimation;
			}
			set
			{
				this.gp.BossAnimation = value;
			}
		}

		private int BossStageCnt
		{
			get
			{
				return this.gp.BossStageCount;
			}
			set
			{
				this.gp.BossStageCount = value;
			}
		}

		public override IEnumerator LoadModelBG()
		{
			this.Background.gameObject.SetActive(!this.isEnable3d);
			// Starts true so that a path that loads no 3D scene does not stall the wait below;
			// each 3D scene load sets it false and back to true in its own callback.
			this.gameParameter.IsFinishLoadModelBg = true;
			// A missing stage, one that is not a rank-up, or one already cleared is handled as a
			// normal stage; only an uncleared rank-up stage takes the boss path.
			if (this.stageData == null || !this.stageData.isRankUp || this.stageData.isCleared)
			{
				yield return this.LoadNormalStage();
			}
			else
			{
				yield return this.LoadBossStage();
			}
			if (this.isEnable3d)
			{
				this.progress = this.CreateDownloadProgress();
				while (!this.gameParameter.IsFinishLoadModelBg)
				{
					yield return null;
				}
				// Also waits on the model's own isLoadFinish, which the flag does not cover on
				// every path.
				if (this.modelBg != null && !this.modelBg.isLoadFinish)
				{
					while (!this.modelBg.isLoadFinish)
					{
						yield return null;
					}
				}
			}
			if (this.progress != null)
			{
				UnityEngine.Object.Destroy(this.progress.gameObject);
			}
			yield break;
		}

		private void Load3DModelScene(string loadSceneName)
		{
			// Cleared here and set true only from the model's Load callback.
			this.gameParameter.IsFinishLoadModelBg = false;
			SceneLoader sceneLoadBg = SceneLoader.Create(loadSceneName, SceneLoader.LoadType.Additive);
			sceneLoadBg.onFinished += delegate()
			{
				this.modelBg = ShanghaiTools.FindObject<ModelBgSceneBase>();
				if (this.modelBg != null)
				{
					// The seltaro view is shown after the intro animation only on a fresh game,
					// and only when the stage is not an uncleared boss.
					if (!this.isContinue && (this.stageData == null || !this.stageData.IsBossAndNotClear))
					{
						this.modelBg.OnFinishAnimEvent = delegate()
						{
							base.StartCoroutine(this.sceneBase.ShowSeltaroView(true));
						};
					}
					this.modelBg.Load(delegate
					{
						this.gameParameter.IsFinishLoadModelBg = true;
					});
					this.progress = this.CreateDownloadProgress();
				}
			};
		}

		private IEnumerator LoadNormalStage()
		{
			string[] bgTextureAssetNames = new string[]
			{
				"stage_bg_a",
				"stage_bg_sakura",
				"stage_bg_d",
				"stage_bg_sea",
				"stage_bg_c",
				"stage_bg_water_fall",
				"stage_bg_machupichu",
				"stage_bg_wall"
			};
			string[] scenes = new string[]
			{
				"ns_bg_a_all",
				"ns_bg_sakura_all",
				"ns_bg_d_all",
				"Sea",
				"ns_bg_c_all",
				"WaterFall",
				"machupichu",
				"wall"
			};
			ShanghaiStatus status = UserDataUtil.GetShanghaiStatus();
			SELECTED_AREA currentArea = (this.commonManager.IsHard ? status.CurrentAreaHard : status.CurrentArea);
			int areaIndex = StageDataUtil.GetConstellationIndex(currentArea);
			// Each constellation area spans 100 stage numbers, with a further offset of 5 for
			// areas after NEBURA; MOUSE takes 5 back, floored at 0.
			int totalStageNum = areaIndex * 100;
			if (currentArea > SELECTED_AREA.NEBURA)
			{
				totalStageNum += 5;
			}
			// Without stage data the first stage of the area is used.
			int stageNum = (this.stageData != null ? this.stageData.StageNum : 1) + totalStageNum - 1;
			if (currentArea == SELECTED_AREA.MOUSE)
			{
				stageNum = Mathf.Max(stageNum - 5, 0);
			}
			if (this.isEnable3d)
			{
				// Every 20 stage numbers move to the next background, wrapping over the eight
				// entries. For example, area index 2 after NEBURA gives 205, and stage 3 gives 3 +
				// 205 - 1 = 207. Then 207 / 20 = 10 and 10 % 8 = 2, which selects ns_bg_d_all.
				string loadSceneName = scenes[stageNum / 20 % scenes.Length];
				this.Load3DModelScene(loadSceneName);
			}
			else
			{
				string assetName = bgTextureAssetNames[stageNum / 20 % scenes.Length];
				// This texture comes from Resources; the others come from asset bundles and are
				// waited on.
				if (assetName == "stage_bg_a")
				{
					this.Background.mainTexture = Resources.Load<Texture2D>("Images/GameMain/StageBg/stage_bg_a");
				}
				else
				{
					bool finish = false;
					bool isLoading = Shanghai.ResourceManager.LoadTexture(Shanghai.ResourceManager.NormalizeBundleName(assetName), assetName, delegate(Texture texture)
					{
						if (texture != null)
						{
							this.Background.mainTexture = texture;
						}
						finish = true;
					});
					this.progress = this.CreateDownloadProgress();
					// A load that could not start (no bundle) never calls back.
					while (isLoading && !finish)
					{
						yield return null;
					}
				}
			}
			
			this.ScoreActivity.SetActive(true);
			yield break;
		}

		private IEnumerator LoadBossStage()
		{
			ShanghaiStatus status = UserDataUtil.GetShanghaiStatus();
			// Because && binds tighter than ||, the boss-animation path runs when there is a
			// single boss column. It also runs when there are several columns, the boss stage
			// count is above 1 and the stage is a boss. Otherwise the ns_bg_b_all scene or
			// stage_bg_b texture is used.
			if (this.BossDataColumn.Count > 1 && this.BossStageCnt > 1 && this.stageData.IsBoss || this.BossDataColumn.Count == 1)
			{
				this.BossAnimation = StageDataUtil.FindBossPrefab(this.BossAnimationRoot, (!this.commonManager.IsHard) ? status.CurrentArea : status.CurrentAreaHard, this.stageData.StageNum);
				while (!this.BossAnimation.isLoadFinish)
				{
					yield return null;
				}
				this.BossAnimation.setInit(this.dataManager);
				if (this.isEnable3d)
				{
					this.gameParameter.IsFinishLoadModelBg = false;
					SceneLoader sceneLoadBg = SceneLoader.Create("ns_bg_boss_beginner", SceneLoader.LoadType.Additive);
					sceneLoadBg.onFinished += delegate()
					{
						this.gameParameter.IsFinishLoadModelBg = true;
					};
				}
				else
				{
					this.Background.mainTexture = Resources.Load<Texture2D>("Images/AreaSelect/area_select_bg");
				}
				// The score activity appears only when the boss stage count equals the number of
				// boss columns.
				if (this.BossDataColumn.Count == this.BossStageCnt)
				{
					this.ScoreActivity.SetActive(true);
				}
			}
			else
			{
				this.BossBgWrapper.gameObject.SetActive(true);
				if (this.isEnable3d)
				{
					this.gameParameter.IsFinishLoadModelBg = false;
					SceneLoader sceneLoadBg = SceneLoader.Create("ns_bg_b_all", SceneLoader.LoadType.Additive);
					sceneLoadBg.onFinished += delegate()
					{
						this.modelBg = ShanghaiTools.FindObject<ModelBgSceneBase>();
						if (this.modelBg != null)
						{
							this.modelBg.OnFinishAnimEvent = delegate()
							{
								if (this.BossDataColumn.Count == 1 || !this.stageData.IsBoss)
								{
									base.StartCoroutine(this.sceneBase.ShowSeltaroView(true));
								}
							};
							this.modelBg.Load(delegate
							{
								this.gameParameter.IsFinishLoadModelBg = true;
							});
						}
					};
				}
				else
				{
					this.Background.mainTexture = Resources.Load<Texture2D>("Images/GameMain/StageBg/stage_bg_b");
				}
				// Here the score activity shows for any non-boss stage, and for a boss stage only
				// when the count equals the number of boss columns.
				if (!this.stageData.IsBoss)
				{
					this.ScoreActivity.SetActive(true);
				}
				else if (this.BossDataColumn.Count == this.BossStageCnt)
				{
					this.ScoreActivity.SetActive(true);
				}
			}
			yield break;
		}
	}
}
