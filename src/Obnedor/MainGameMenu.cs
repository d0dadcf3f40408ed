/*
 * Holds each menu button's count and crystal-cost display objects, and the crystal-piece price of
 * each menu action.
 */
using UnityEngine;

namespace Obnedor
{
	public class MainGameMenu : MonoBehaviour
	{
		// メニューボタンの種類
		public enum ButtonType
		{
			Non,
			Unlock,
			Hint,
			Undo,
			Retry
		};
		
		[System.Serializable]
		public class MenuCount
		{
			public GameObject hint;
			public GameObject undo;
			public GameObject retry;
		}
		
		[System.Serializable]
		public class NeedCrystalCount
		{
			public GameObject hint;
			public GameObject undo;
			public GameObject retry;
		}
		
		[SerializeField] MenuCount menuCount;
		[SerializeField] NeedCrystalCount needCrystalCount;
		
		/**
		 * クリスタルの欠片が必要個数を割り出して返します
		 */
		public static int GetNeedCrystalPieceCount(ButtonType type)
		{
			// Hint costs 1, Undo 8 and Retry 30; Non and Unlock fall through and cost 0.
			int count = 0;
			switch(type)
			{
			case ButtonType.Hint:
				count = 1;
				break;
			case ButtonType.Undo:
				count = 8;
				break;
			case ButtonType.Retry:
				count = 30;
				break;
			}
			return count;
		}
		
		/**
		 * 指定のボタンの表示を有効回数表示にする
		 */
		public void VisibleHintButtonCountDisplay(bool isVisible)
		{
			// true shows the cost object and hides the count object; false does the reverse. The
			// Undo and Retry methods below follow the same rule.
			menuCount.hint.SetActive(!isVisible);
			needCrystalCount.hint.SetActive(isVisible);
		}
		
		/**
		 * 指定のボタンの表示を有効回数表示にする
		 */
		public void VisibleUndoButtonCountDisplay(bool isVisible)
		{
			menuCount.undo.SetActive(!isVisible);
			needCrystalCount.undo.SetActive(isVisible);
		}
		
		/**
		 * 指定のボタンの表示を有効回数表示にする
		 */
		public void VisibleRetryButtonCountDisplay(bool isVisible)
		{
			menuCount.retry.SetActive(!isVisible);
			needCrystalCount.retry.SetActive(isVisible);
		}
	}
}
