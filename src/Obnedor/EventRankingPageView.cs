/*
 * Tracks which ten-entry ranking page is shown and drives the page arrows. Reset goes to page 1
 * and derives the last page from the entry count and category. The click handlers keep the page
 * within 1..maxPage, switch the arrow tweens off at the ends and refresh the range label. They
 * then report through OnClickLeftButton or OnClickRightButton whether the page really changed.
 * ButtonLock makes both handlers ignore clicks.
 */
using UnityEngine;

namespace Obnedor
{
	public class EventRankingPageView : MonoBehaviour
	{
		const int DAILY_COUNT  = 100;
		const int WEEKLY_COUNT = 1000;
		public const int PAGE_COUNT  = 10;

		[SerializeField]
		UILabel pageLabel;
		[SerializeField]
		TweenPosition pageLeft;
		[SerializeField]
		TweenPosition pageRight;

		int currentPage = 1;
		public int CurrentPage {
			get{return currentPage;}
			private set{currentPage = value;}
		}

		int maxPage = 1;
		public bool ButtonLock { set; get; }

		public System.Action<bool> OnClickLeftButton { get; set; }
		public System.Action<bool> OnClickRightButton { get; set; }
		
		public void Reset(string category, int maxCount)
		{
			CurrentPage = 1;
			maxPage = GetMaxPage(maxCount, category);
			pageLeft.tweenFactor = 0;
			pageRight.tweenFactor = 0;
			pageLeft.enabled = false;
			if (maxPage > 1) {
				pageRight.enabled = true;
			}
			else {
				pageRight.enabled = false;
			}
			
			SetPageLabel();
		}
		
		int GetMaxPage(int count, string category)
		{
			int ret = 1;
			// 日次と週次は件数が異なるので
			if(category == "daily") {
				// One page's worth is added before capping, then integer division applies: daily
				// count 35 gives min(45,100)/10 = 4 pages, count 0 gives 1, and count 95 caps at
				// 100 for 10 pages. Other categories get 1.
				ret = Mathf.Min(count + PAGE_COUNT, DAILY_COUNT) / PAGE_COUNT;
			}
			else if(category == "weekly" || category == "total") {
				ret = Mathf.Min(count + PAGE_COUNT, WEEKLY_COUNT) / PAGE_COUNT;
			}
			return ret;
		}
		
		void SetPageLabel()
		{
			// Page 3 shows "21〜" followed by 30 passed through the localized "ranking_1" pattern.
			pageLabel.text = string.Format("{0}〜{1}",
			                               ((CurrentPage - 1) * PAGE_COUNT) + 1,
			                               string.Format(Localization.Get("ranking_1"), (CurrentPage - 1) * PAGE_COUNT + PAGE_COUNT)
                                           );
		}

		void OnClickPageLeftButton()
		{
			if (ButtonLock) {
				return;
			}

			bool canChange = false;
			CurrentPage--;
			// At page 1 the decrement is undone and canChange stays false, so the arrow states are
			// left as they were.
			if(CurrentPage < 1) {
				CurrentPage = 1;
			}
			else {
				canChange = true;
				pageLeft.tweenFactor = 0;
				pageRight.tweenFactor = 0;
				pageLeft.enabled = true;
				pageRight.enabled = true;
				if (CurrentPage == 1) {
					pageLeft.enabled = false;
				}
			}
			SetPageLabel();

			if (OnClickLeftButton != null) {
				OnClickLeftButton(canChange);
			}
		}

		void OnClickPageRightButton()
		{
			if (ButtonLock) {
				return;
			}

			bool canChange = false;
			CurrentPage++;
			if(CurrentPage > maxPage) {
				CurrentPage = maxPage;
			}
			else {
				canChange = true;
				pageLeft.tweenFactor = 0;
				pageRight.tweenFactor = 0;
				pageLeft.enabled = true;
				pageRight.enabled = true;
				// Reaching the last page turns the right arrow off; past it the increment is
				// undone as on the left.
				if (CurrentPage == maxPage) {
					pageRight.enabled = false;
				}
			}
			SetPageLabel();

			if (OnClickRightButton != null) {
				OnClickRightButton(canChange);
			}
		}
	}
}
