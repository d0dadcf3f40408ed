/*
 * Runs a two-button popup whose body is a localized text formatted with the value 15. Its left
 * button opens the ranking popup for EventData and hands this popup's close callback on to it.
 * EventData must be set before the left button is tapped.
 */
using System;

namespace Obnedor
{
    public class NotSelectBlackholePopup : SimpleTwoButtonPopup
    {
        public Event2Data EventData { get; set; }

        private bool isPushButton = false;

        public void Init()
        {
            PopupUtil.CallOnLocalize(gameObject);
            string textLabel = Body;
            textLabel = string.Format(textLabel, 15); //現時点でBHの最大値と最小値が0～15以外はありえないので、固定で15を表示する
            // The UILocalize component is destroyed so that a later relocalization cannot
            // overwrite the formatted body text.
            UILocalize uil = bodyLabel.GetComponent<UILocalize>();
            if (uil)
            {
                UnityEngine.Object.Destroy(uil);
            }
            Body = textLabel;
        }

        public override void OnClickLeftButton()
        {
            // 連打を防ぐ
            if (isPushButton)
            {
                return;
            }
            // After the first tap, later taps return early.
            isPushButton = true;
			OpenRankingPopup();
            base.OnClose();
		}

		private void OpenRankingPopup()
		{
			RankingV2Popup popup = PopupUtil.CreatePopup<RankingV2Popup>(true, true);
			popup.Init(EventData.id, EventData.type);
			// The ranking popup takes over this popup's OnCloseFinish, so whatever waited for this
			// popup now runs when the ranking closes.
			popup.OnCloseFinish = OnCloseFinish;
                    
		}
	}
}
