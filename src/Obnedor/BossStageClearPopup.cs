/*
 * Adds a story button to the boss stage clear popup. It opens the story for the current area, hard
 * or normal by the common manager's mode, at the scene's current stage, and isPushButton blocks
 * repeated taps until the story closes.
 */
using UnityEngine;

namespace Obnedor
{
	public class BossStageClearPopup : MainStageClearPopup
	{
		private void OnClickStoryButton()
		{
			if (isPushButton)
			{
				return;
			}
			isPushButton = true;

			ShanghaiSceneManager sceneManager = ShanghaiTools.FindObject<ShanghaiSceneManager>();
			ShanghaiStatus status = UserDataUtil.GetShanghaiStatus();
			bool isHard = CommonManager.GetInstance().IsHard;
			StoryPopup popup = PopupUtil.CreatePopup<StoryPopup>();
			popup.Area = isHard ? status.CurrentAreaHard : status.CurrentArea;
			popup.StageIndex = sceneManager.CurrentStageNum;
			popup.Init();
			
			popup.OnCloseFinish = () => {
				isPushButton = false;
			};
		}
	}
}
