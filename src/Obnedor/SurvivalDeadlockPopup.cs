/*
 * A deadlock popup for survival play that offers undo, shuffle, pause and give-up. Each action
 * looks up the SurvivalShanghaiSceneManager when it runs and closes this popup. It then does the
 * scene work from OnCloseFinish, so that work happens after the close ends. Pause and give-up open
 * a second confirm popup, and isPushButton blocks further taps until that popup closes.
 */
using UnityEngine;

namespace Obnedor
{
	public class SurvivalDeadlockPopup : DeadlockPopup
	{
		[SerializeField]
		private MainGameOperationButton shuffleButton;

		protected override void UpdateView()
		{
			base.UpdateView();
			// Both buttons take their counts from the scene's Counter. A count of 0 disables the
			// button, e.g. with no shuffles left the shuffle button is disabled.
			shuffleButton.SetData(ShanghaiTools.FindObject<SurvivalShanghaiSceneManager>().Counter.Shuffle);
			undoButton.SetData(ShanghaiTools.FindObject<SurvivalShanghaiSceneManager>().Counter.Undo);
			if (!CanShuffle())
			{
				shuffleButton.DisableButton();
			}
			if (!CanUndo())
			{
				undoButton.DisableButton();
			}
		}

		private void OnClickUndoButton()
		{
			if (!CanUndo())
			{
				return;
			}
			// The assignment replaces any earlier close handler, so only the undo runs after the
			// close.
			OnCloseFinish = OnUndo;
			OnClose();
		}

		private void OnUndo()
		{
			ShanghaiTools.FindObject<SurvivalShanghaiSceneManager>().UndoButton(false);
		}

		private bool CanUndo()
		{
			return undoButton.Count > 0;
		}

		private void OnClickShuffleButton()
		{
			if (!CanShuffle())
			{
				return;
			}
			// As with undo, the handler is replaced rather than added to, and the shuffle waits
			// for the close to finish.
			OnCloseFinish = delegate
			{
				OnShuffle();
			};
			OnClose();
		}

		private void OnClickPauseButton()
		{
			if (isPushButton)
			{
				return;
			}
			isPushButton = true;
			OpenStopGameMainPopup();
		}

		private void OnShuffle()
		{
			ShanghaiTools.FindObject<SurvivalShanghaiSceneManager>().OnShuffle();
		}

		private bool CanShuffle()
		{
			return shuffleButton.Count > 0;
		}

		protected override void OnClickGiveUpButton()
		{
			if (isPushButton)
			{
				return;
			}
			isPushButton = true;
			OpenGiveUpPopup();
		}

		private void OpenGiveUpPopup()
		{
			GiveUpPopup giveUpPopup = PopupUtil.CreatePopup<GiveUpPopup>();
			giveUpPopup.Title = Localization.Get("popup_give_up_title_0");
			giveUpPopup.CurrentBossStageCount = 1;
			giveUpPopup.Body = Localization.Get("popup_give_up_body_bh");
			// Confirming closes this popup first, then ends the game and opens the game-over
			// popup, in that order.
			giveUpPopup.OnLeftButtonCloseFinish = delegate
			{
				SurvivalShanghaiSceneManager survivalShanghaiSceneManager = ShanghaiTools.FindObject<SurvivalShanghaiSceneManager>();
				OnCloseFinish = delegate
				{
					survivalShanghaiSceneManager.GameOver();
					survivalShanghaiSceneManager.OpenGameOverPopup();
				};
				OnClose();
			};
			// Clears the guard when the give-up popup closes.
			giveUpPopup.OnCloseFinish = delegate
			{
				isPushButton = false;
			};
		}

		private void OpenStopGameMainPopup()
		{
			SimpleTwoButtonPopup simpleTwoButtonPopup = PopupUtil.CreatePopup<SimpleTwoButtonPopup>();
			simpleTwoButtonPopup.Title = Localization.Get("popup_give_up_title_1");
			simpleTwoButtonPopup.Body = Localization.Get("popup_side_story_giveup_body");
			// Confirming leaves the game through ExitOnTheWay once this popup has closed.
			simpleTwoButtonPopup.OnLeftButtonCloseFinish = delegate
			{
				SurvivalShanghaiSceneManager survivalShanghaiSceneManager = ShanghaiTools.FindObject<SurvivalShanghaiSceneManager>();
				OnCloseFinish = delegate
				{
					survivalShanghaiSceneManager.ExitOnTheWay();
				};
				OnClose();
			};
			// Clears the guard when the stop popup closes.
			simpleTwoButtonPopup.OnCloseFinish = delegate
			{
				isPushButton = false;
			};
		}
	}
}
