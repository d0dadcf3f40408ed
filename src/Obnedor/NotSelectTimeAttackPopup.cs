/*
 * Behaves like the black hole version for the left button, but with its own private flag and its
 * own copy of the ranking-opening method. It still needs EventData from the base class.
 */
namespace Obnedor
{
    public class NotSelectTimeAttackPopup : NotSelectBlackholePopup
    {
        private bool isPushButton = false;

        public override void OnClickLeftButton()
        {
            // 連打を防ぐ
            if (isPushButton)
            {
                return;
            }
            isPushButton = true;
			OpenRankingPopup();
            base.OnClose();
		}

		private void OpenRankingPopup()
		{
			RankingV2Popup popup = PopupUtil.CreatePopup<RankingV2Popup>(true, true);
			popup.Init(EventData.id, EventData.type);
			popup.OnCloseFinish = OnCloseFinish;
                    
		}
	}
}
