/*
 * Overrides the round start for Survival. It mirrors the base reset and board preparation, leaves
 * the displayed score unchanged, and adds a Survival case to the end step. A new mat uses a random
 * seed unless the scene is Constellation, where stored seed data can supply and record the seed.
 */
using UnityEngine;

namespace Obnedor
{
	public class GameControllerRoundStartSurvival : GameControllerRoundStart
	{
		public override bool RoundStart(bool newMat)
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
			sceneBase.UpdateButtonLabel();
			if (newMat)
			{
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
				if (seedData != null)
				{
					SELECTED_AREA selectedArea = (commonManager.IsHard ? ShStatus.CurrentAreaHard : ShStatus.CurrentArea);
					seedData.SetSuccessSeed(selectedArea, gameParameter.CurrentStageData.StageNum, SaveRandSeed);
					dataManager.WriteSaveDataSeedData();
				}
			}
			else if (IsSpeedScene)
			{
				this.hdoList.ForEach(delegate(SeltaroDisplayObject obj)
				{
					obj.SetSelect(false);
					obj.isQuestion = false;
				});
			}
			else
			{
				// Outside Speed, each display object is deselected and gets its fuse state back
				// from its seltaro object.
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
			else if (IsSurvivalScene)
			{
				EndBlackhole();
			}
			return true;
		}
	}
}
