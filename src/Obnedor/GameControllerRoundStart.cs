/*
 * Resets per-round scoring, selection and undo state, then prepares the board for a round. It
 * either builds a fresh mat from a new seed or resets the seltaro display objects already on
 * screen. RoundStart returns false only when building the new view fails, and in that case it
 * skips activation and the mode-specific end step.
 */
using System;
using UnityEngine;
using Sound;
using Shanghai;

namespace Obnedor
{
	public class GameControllerRoundStart : GameControllerBase
	{
		protected int SaveRandSeed
		{
			get
			{
				return this.gameParameter.SaveRandSeed;
			}
			set
			{
				this.gameParameter.SaveRandSeed = value;
			}
		}

		public virtual bool RoundStart(bool newMat)
		{
			gameParameter.IsDeadlocked = false;
			gameParameter.IsRoundStarted = false;
			gameParameter.IsSeltaroSelectable = false;
			gameParameter.SelectedSeltaroObject = null;
			gameParameter.ScoreSeltaroCount = 0;
			gameParameter.ScoreSeltaroCombo = 1;
			gameParameter.ScoreCategory = 0;
			gameParameter.ScoreSeltaroType = 0u;
			gameParameter.UndoBuffer.Clear();
			gameParameter.PrevCategory.Clear();
			gameParameter.PrevScoreSeltaroType.Clear();
			gameParameter.GetScoreHistory.Clear();
			sceneBase.UpdateCurrentScore(0);
			sceneBase.UpdateButtonLabel();
			if (newMat)
			{
				// A random seed from 0 to 19,999,999 is used unless the mode's seed data holds a
				// valid next seed; GetSeedData returns seed data only for Constellation.
				SaveRandSeed = UnityEngine.Random.Range(0, 20000000);
				RandomSeedData.SeedData seedData = GetSeedData();
				if (seedData != null && seedData.IsValidityNextUseSeed())
				{
					SaveRandSeed = seedData.GetNextUseSeed(true);
				}
				Debug.Log(">>>>>>>>>>>>>>>> SaveRandSeed = " + SaveRandSeed);
				bool reStart = sceneBase.CreateSeltaroView(SaveRandSeed);
				if (!reStart)
				{
					return false;
				}
				// The seed is recorded as successful for the current area and stage, and saved,
				// only after the view was built.
				if (seedData != null)
				{
					SELECTED_AREA selectedArea = (commonManager.IsHard ? ShStatus.CurrentAreaHard : ShStatus.CurrentArea);
					seedData.SetSuccessSeed(selectedArea, gameParameter.CurrentStageData.StageNum, SaveRandSeed);
					dataManager.WriteSaveDataSeedData();
				}
			}
			else if (IsSpeedScene)
			{
				// Without a new mat, Speed clears each object's question state, while other modes
				// restore each object's fuse state from its seltaro object.
				this.hdoList.ForEach(delegate(SeltaroDisplayObject obj)
				{
					obj.SetSelect(false);
					obj.isQuestion = false;
				});
			}
			else
			{
				this.hdoList.ForEach(delegate(SeltaroDisplayObject obj)
				{
					obj.SetSelect(false);
					obj.isFuse = obj.seltaroObject.isFuse;
				});
			}
			sceneBase.AllActivate();
			sceneBase.SeltaroPanelUpdate();

			if (IsConstellationScene)
			{
				EndConstellation();
			}
			else if (IsBlackholeScene)
			{
				EndBlackhole();
			}
			else if (IsSpeedScene)
			{
				EndSpeed();
			}
			return true;
		}

		protected RandomSeedData.SeedData GetSeedData()
		{
			RandomSeedData.SeedData seed = null;
			if (IsConstellationScene)
			{
				seed = dataManager.SeedData.GetConstellationSeedData(commonManager.IsHard);
			}
			return seed;
		}

		protected void EndConstellation()
		{
			ShanghaiSceneManager curScene = sceneBase as ShanghaiSceneManager;
			curScene.ClearHint(true);
		}

		protected void EndBlackhole()
		{
			sceneBase.GameOverFadeOut.gameObject.SetActive(false);
		}

		protected void EndSpeed()
		{
			EndBlackhole();
		}
	}
}
