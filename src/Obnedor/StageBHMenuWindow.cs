/*
 * Menu window for a black hole stage. Each handler closes the attached UIWindow, and most queue a
 * message to the scene manager on the close-finish event, so the action happens only after the
 * window is gone. Start fills the remaining-retry label and the limited-period text from the
 * shared black hole manager, and RetryStage spends from that same counter. HowToInit and setUndo
 * let callers change what InfoEnd does and whether the undo control shows.
 */
using UnityEngine;

namespace Obnedor
{
	[RequireComponent(typeof(UIWindow))]
	public class StageBHMenuWindow : MonoBehaviour
	{
		/////////////////////////////////////////////////////////
		// 回数制限（数字）
		public UICustomFontLabel LimitedNum;
		// 回数制限（文言のみ）
		public GameObject LimitedWord;
		// 回数制限（期間限定）
		public UILabel LimitedDate;

		// 遊び方から初期化時のフラグ
		private bool InitFlag = false;
		[SerializeField] private GameObject UndoControl;

	    void Start()
	    {
			// 回数制限 初期化
			if(CommonManager.GetInstance().bhManager.Counter > -1)
			{
				if(LimitedWord != null)
				{
					if(LimitedDate == null)
					{
						LimitedWord.SetActive(true);
						LimitedNum.text = CommonManager.GetInstance().bhManager.Counter.ToString();
					}
				}
			}

			// 期間限定 初期化
			if(CommonManager.GetInstance().bhManager.Limited_Flag == 0 || CommonManager.GetInstance().bhManager.Limited_Flag == 1)
			{
				if(LimitedDate != null)
				{
					LimitedDate.text = CommonManager.GetInstance().bhManager.Limited_Word;
					if(CommonManager.GetInstance().bhManager.Limited_Flag == 1)
					{
						LimitedWord.SetActive(false);
					}
				}
			}
	    }
		
	    void Update()
	    {
	    
	    }

		// 遊び方から初期化フラグを設定
		public void HowToInit()
		{
			// Once set, InfoEnd closes without asking the stage select scene to pick the black
			// hole mode.
			InitFlag = true;
		}

		// 1コ戻すボタンの表示設定
		public void setUndo(bool on)
		{
			// Only hides; passing true leaves the control as it is.
			if(!on)
			{
				UndoControl.SetActive(false);
			}
		}
		
	    //やり直し
	    void RetryStage()
	    {
	        UIWindow w = this.GetComponent<UIWindow>();
			// 回数の制限がないか友達をプレイ時は成功を返す。
			if(CommonManager.GetInstance().bhManager.Counter == -1)
			{
				// UIが閉じた後、こちらを呼ぶ。
				w.onCloseFinish += (obj) =>
				{
					ShanghaiSceneManager shanghai = GameObject.FindObjectOfType(typeof(ShanghaiSceneManager)) as ShanghaiSceneManager;
					shanghai.SendMessage("RetryStage", SendMessageOptions.DontRequireReceiver);
				};
				
				w.Close();
				
			}
			// 回数の制限があり残り回数がある場合はやり直す
			else if(CommonManager.GetInstance().bhManager.Counter > 0)
			{
				// カウンターデクリメント
				CommonManager.GetInstance().bhManager.Counter--;
				
				// UIが閉じた後、こちらを呼ぶ。
				w.onCloseFinish += (obj) =>
				{
					ShanghaiSceneManager shanghai = GameObject.FindObjectOfType(typeof(ShanghaiSceneManager)) as ShanghaiSceneManager;
					shanghai.SendMessage("RetryStage", SendMessageOptions.DontRequireReceiver);
				};
				
				w.Close();
			}
			// 残り回数なし
			else
			{
				w.Close();
				// ブラックホールパック回数制限ポップアップを表示
				ShanghaiTools.CreateFromResourcePrefabInParent<UIWindow>("Prefabs/UI/StageBHLimitedWindow", CommonManager.GetInstance().popupRoot.gameObject);
				
				// カウンターに０を入れる
				CommonManager.GetInstance().bhManager.Counter = 0;		
			}
	    }
	    
	    //はじめから
	    void NewGame()
	    {
	        UIWindow w = this.GetComponent<UIWindow>();
			
			// UIが閉じた後、こちらを呼ぶ。
			w.onCloseFinish += (obj) =>
			{
				ShanghaiSceneManager shanghai = GameObject.FindObjectOfType(typeof(ShanghaiSceneManager)) as ShanghaiSceneManager;
				shanghai.SendMessage("NewStage", SendMessageOptions.DontRequireReceiver);
			};
			
			w.Close();
	    }
	    
	    //1コ戻す
	    void SelectUndo()
	    {
	        UIWindow w = this.GetComponent<UIWindow>();
			
			// UIが閉じた後、こちらを呼ぶ。
			w.onCloseFinish += (obj) =>
			{
				ShanghaiSceneManager shanghai = GameObject.FindObjectOfType(typeof(ShanghaiSceneManager)) as ShanghaiSceneManager;
				shanghai.SendMessage("UndoLastMinuteGetSeltaroBGM", SendMessageOptions.DontRequireReceiver);
				// Undo and the timer resume are sent in this order, after the window has closed.
				shanghai.SendMessage("TimeReplay", SendMessageOptions.DontRequireReceiver);
			};
			
			w.Close();
	    }
	    
	    //見直し
	    void ReView()
	    {
	        UIWindow w = this.GetComponent<UIWindow>();
			
			// UIが閉じた後、こちらを呼ぶ。
			w.onCloseFinish += (obj) =>
			{
				ShanghaiSceneManager shanghai = GameObject.FindObjectOfType(typeof(ShanghaiSceneManager)) as ShanghaiSceneManager;
				shanghai.SendMessage("ReView", SendMessageOptions.DontRequireReceiver);
			};
			
			w.Close();
	    }
		
	    //遊び方終了
	    void InfoEnd()
	    {
	        UIWindow w = this.GetComponent<UIWindow>();
			if(InitFlag == false)
			{
				
				// UIが閉じた後、こちらを呼ぶ。
				w.onCloseFinish += (obj) =>
				{
					StageSelectVer2SceneManager stage = GameObject.FindObjectOfType(typeof(StageSelectVer2SceneManager)) as StageSelectVer2SceneManager;
					stage.SendMessage("OnBlackholeSelect", SendMessageOptions.DontRequireReceiver);
				};
			}
			w.Close();
	    }

		void CloseWindows()
		{
			UIWindow win = this.GetComponent<UIWindow>();
			win.Close();
		}

		void ToStageSelectScene()
	    {
	        SceneBase s = ShanghaiTools.FindObject<SceneBase>();
			// Switches scenes directly, without closing the window first.
			s.SceneChange("StageSelectVer2");
		}
	}
}
