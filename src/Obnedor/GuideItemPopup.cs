using UnityEngine;

namespace Obnedor
{
	/// <summary>
	/// アイテム案内ポップアップ
	/// One popup, two guides picked through its LayoutChanger (LayoutChangerChildGuideItemPopup):
	/// 0 undo and retry, after deadlock give-ups in a row; 1 the unlock item, after many retries.
	/// </summary>
	public class GuideItemPopup : SimplePopup
	{
		[SerializeField]
		private LayoutChanger layoutChanger;

		public void ShowUndoAndRetryGuide()
		{
			layoutChanger.ChangeSendId(0);
		}

		public void ShowUnlockGuide()
		{
			layoutChanger.ChangeSendId(1);
		}
	}
}
