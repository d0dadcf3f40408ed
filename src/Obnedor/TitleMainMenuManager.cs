/*
 * Manages the title's three-way menu of normal, hard and the third mode, arranged as a carousel.
 * Init loads the saved focus and rotates the buttons so the focused one sits in the first layout
 * slot, and IsHard follows the focus. Clicking the focused button starts the next scene at once;
 * clicking another one moves the focus with animation and starts the scene after a delay. Either
 * way, every button is disabled first so a second tap cannot fire. The focus is saved to
 * PlayerPrefs whenever it changes and when the object is destroyed or the app quits.
 */
using System.Collections.Generic;
using UnityEngine;
using Obnedor;

namespace Obnedor
{
	/// <summary>
	/// 通常モード、ハードモード、彩モードの三択を管理するスクリプトです。
	/// </summary>
	public class TitleMainMenuManager : MonoBehaviour
	{
		/// <summary>
		/// 通常モードボタンを表すID
		/// </summary>
		public const int ID_NORMAL = 0;

		/// <summary>
		/// ハードモードボタンを表すID
		/// </summary>
		public const int ID_HARD = 1;

		/// <summary>
		/// 彩ボタンを表すID
		/// </summary>
		public const int ID_SIDE = 2;

		/// <summary>
		/// CommonManager
		/// </summary>
		private CommonManager _commonManager;

		/// <summary>
		/// 現在のフォーカスID
		/// </summary>
		private int currentFocus;

		/// <summary>
		/// ボタンリスト
		/// </summary>
		[SerializeField]
		private UIBase[] buttons;

		[SerializeField]
		private float moveDuration = 0.35f;

		/// <summary>
		/// 決定してからの遅延
		/// </summary>
		[SerializeField]
		private float delayGotoNext = 0.25f;

		/// <summary>
		/// クリック出来ないときの濃さ
		/// </summary>
		[SerializeField]
		private float firstMemberDisableAlpha = 0.75f;

		[SerializeField]
		private UIBase focusBack;

		[SerializeField]
		private UIBase touchSelect;


		/// <summary>
		/// 押せないときに押せなくするコライダー
		/// </summary>
		[SerializeField]
		private Collider[] disableColliders;

		/// <summary>
		/// 初心者用の矢印
		/// デフォルトはノーマル
		/// </summary>
		[SerializeField]
		private GameObject beginnerArrow;

		private Vector3[] posList = null;

		private Vector3[] scaleList = null;

		private TitleSceneManager sceneManager;

		private SimpleButton[] buttons2;

		/// <summary>
		/// CommonManager
		/// </summary>
		protected CommonManager commonManager
		{
			get
			{
				if (_commonManager == null)
				{
					_commonManager = CommonManager.GetInstance();
				}
				return _commonManager;
			}
		}

		private DataManager _dataManager;

		/// <summary>
		/// DataManager
		/// </summary>
		protected DataManager dataManager
		{
			get
			{
				if (_dataManager == null)
				{
					_dataManager = commonManager.GetOptionManager<DataManager>();
				}
				return _dataManager;
			}
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public void Init(TitleSceneManager sceneManager)
		{
			this.sceneManager = sceneManager;

			this.currentFocus = PlayerPrefsManager.GetTitleMainMenuFocus();
			// The starting local position and scale of each button are kept as layout slots; slot
			// 0 holds the focused button, and later focus changes move the buttons between these
			// slots.
			this.posList = new Vector3[this.buttons.Length];
			this.scaleList = new Vector3[this.buttons.Length];
			for (int i = 0; i < this.buttons.Length; i++)
			{
				this.posList[i] = this.buttons[i].lpos;
				this.scaleList[i] = this.buttons[i].scale;
			}

			this.buttons2 = new SimpleButton[this.buttons.Length];
			// Init reads indices 0 to 2 directly, so buttons must hold at least three entries,
			// each with a SimpleButton on its first child.
			this.buttons2[0] = this.buttons[0].trans.GetChild(0).GetComponent<SimpleButton>();
			this.buttons2[1] = this.buttons[1].trans.GetChild(0).GetComponent<SimpleButton>();
			this.buttons2[2] = this.buttons[2].trans.GetChild(0).GetComponent<SimpleButton>();
			this.buttons2[0].onClick = this.OnClick0;
			this.buttons2[1].onClick = this.OnClick1;
			this.buttons2[2].onClick = this.OnClick2;

			// ハードモードが選択できないなら見た目を変更します
			if (!IsMouseAreaClear())
			{
				// Dimming only changes the look; OnClick still blocks the hard click through the
				// same area check.
				this.buttons[1].alpha = this.firstMemberDisableAlpha;
			}

			ShanghaiStatus status = dataManager.ShStatus;
			if (status.CheckBeginnerUser())
			{
				this.buttons[1].alpha = this.firstMemberDisableAlpha;
				this.buttons[2].alpha = this.firstMemberDisableAlpha;
				// For a beginner, the third button's click is replaced with a message popup, so it
				// no longer reaches OnClick2.
				this.buttons[2].trans.GetChild(0).GetComponent<SimpleButton>().onClick = this.OnClick_Message;
				this.beginnerArrow.SetActive(true);
			}

			ChangeFocus(this.currentFocus, false);
		}

		/// <summary>
		/// ボタンを選択できないようにする処理
		/// </summary>
		public void SetDisableButton()
		{
			// Clearing every onClick, disabling the MyMenuButton buttons when one is found, and
			// turning off each listed collider keeps taps from starting a second transition.
			foreach (SimpleButton button in this.buttons2)
			{
				button.onClick = null;
			}

			MyMenuButton button2 =ShanghaiTools.FindObject<MyMenuButton>();
			if(button2)
			{
				button2.SetDisableButtons();
			}

			if (this.disableColliders != null && this.disableColliders.Length > 0)
			{
				foreach (Collider collider in this.disableColliders)
				{
					if (collider)
					{
						collider.enabled = false;
					}
				}
			}
		}

		/// <summary>
		/// 通常ボタンをクリックした時の処理
		/// </summary>
		private void OnClick0(SimpleButton btn)
		{
			OnClick(ID_NORMAL);
		}

		/// <summary>
		/// ハードボタンをクリックした時の処理
		/// </summary>
		private void OnClick1(SimpleButton btn)
		{
			OnClick(ID_HARD);
		}

		/// <summary>
		/// 彩ボタンをクリックした時の処理
		/// </summary>
		private void OnClick2(SimpleButton btn)
		{
			OnClick(ID_SIDE);
		}

		/// <summary>
		/// ボタンをクリックした時の共通処理
		/// フォーカスがある項目をクリックした場合はゲーム画面へ遷移する
		/// フォーカスがない項目をクリックした場合はフォーカスを合わせる
		/// </summary>
		private void OnClick(int id)
		{
			if (this.currentFocus == id)
			{
				SetDisableButton();

				this.focusBack.Scaling(new Vector3(1.25f, 0.75f, 1f), this.moveDuration * 0.5f, 0f, null);
				this.touchSelect.Fade(1f, 0f, this.moveDuration * 0.2f, 0f, null);

				GotoNextScene();
			}
			else
			{
				// ハードモードを押したけど遊べないというときにポップアップで誘導します
				if (id == ID_HARD && !IsMouseAreaClear())
				{
					OpenNoChangeHardModePopup();
				}
				else
				{
					// 決定後の処理
					SetDisableButton();

					// フォーカスを切り替える
					ChangeFocus(id, true);

					// ゲーム画面に遷移
					Invoke("GotoNextScene", this.delayGotoNext);
				}
			}
		}

		/// <summary>
		/// フォーカスを新しい方向へ
		/// </summary>
		private void ChangeFocus(int newFocus, bool animation)
		{
			currentFocus = newFocus;

			PlayerPrefsManager.SetTitleMainMenuFocus(currentFocus);

			// ノーマルかハードかのモードを設定します
			if (currentFocus == 0)
			{
				commonManager.IsHard = false;
			}
			else if (currentFocus == 1)
			{
				commonManager.IsHard = true;
			}
			int index = currentFocus;
			// The list starts at the focused button and wraps around. With focus 1 and three
			// buttons, it is buttons 1, 2, 0, so button 1 takes slot 0, button 2 slot 1 and button
			// 0 slot 2.
			List<UIBase> newList = new List<UIBase>();
			for (int i = 0; i < buttons.Length; ++i)
			{
				newList.Add(buttons[index]);
				++index;
				index %= buttons.Length;
			}

			ChangeFocus2(newList, animation);
		}

		/// <summary>
		/// フォーカスを別方向へ
		/// </summary>
		private void ChangeFocus2(List<UIBase> newList, bool animation, System.Action onFinished = null)
		{
			for (int i = 0; i < buttons.Length; ++i)
			{
				if (animation)
				{
					// onFinished is attached only to the last button's move, so it runs once per
					// focus change.
					newList[i].Move(this.posList[i], this.moveDuration, 0f, i == this.buttons.Length - 1 ? onFinished : null);
					newList[i].Scaling(this.scaleList[i], this.moveDuration, 0f, null);
				}
				else
				{
					newList[i].lpos = this.posList[i];
					newList[i].scale = this.scaleList[i];
				}
			}

			if (animation)
			{
				// The focus backing fades out, then fades back in while scaling up from zero to
				// its wide shape, both after a short delay.
				this.focusBack.Fade(1f, 0f, this.moveDuration * 0.3f, 0f, () =>
				{
					this.focusBack.Fade(0f, 1f, this.moveDuration * 0.5f, this.moveDuration * 0.2f, null);
					this.focusBack.Scaling(Vector3.zero, new Vector3(1.25f, 0.75f, 1f), this.moveDuration * 0.5f, this.moveDuration * 0.2f, null);
				});
				this.touchSelect.Fade(1f, 0f, this.moveDuration * 0.2f, 0f, null);
			}
		}

		/// <summary>
		/// 初心者用で押せない時のポップアップ
		/// </summary>
		private void OnClick_Message(SimpleButton btn)
		{
			SimplePopup messagePopup = PopupUtil.CreatePopup<SimplePopup>(true, true);
			messagePopup.Title = Localization.Get("popup_info_title");
			messagePopup.Body = Localization.Get("first_user_play_side_popup_body");
		}

		/// <summary>
		/// ゲーム画面へ移行
		/// </summary>
		private void GotoNextScene()
		{
			if (currentFocus == ID_SIDE)
			{
				// 彩を押したときはブラックホールへ
				this.sceneManager.OnBlackholeSelect();
			}
			else
			{
				// 通常モードとハードモードを押したときはマウスの遊び場へ
				this.sceneManager.OnClickDisplay();
			}
		}

		#region ポップアップ

		/// <summary>
		/// ハードモードに切り替えられないときのポップアップ
		/// </summary>
		private void OpenNoChangeHardModePopup()
		{
			SimplePopup popup = PopupUtil.CreatePopup<SimplePopup>(true, true);
			popup.Title = Localization.Get("popup_info_title");
			popup.Body = Localization.Get("popup_no_change_hard_mode_body");
			popup.SpacingY = 18;
		}

		#endregion

		#region 彩のエリアをクリアしているかどうかを取得

		/// <summary>
		/// 彩のエリアをクリアしているかどうかを取得
		/// </summary>
		private bool IsMouseAreaClear()
		{
			ShanghaiStatus shStatus = UserDataUtil.GetShanghaiStatus();
			return StageDataUtil.CalcAreaOpenCounter(shStatus) > 0;
		}

		#endregion

		#region ハンドオーバー

		/// <summary>
		/// ハンドオーバー時の初期化処理
		/// </summary>
		public void InitializeForHandOver()
		{
			// Only the field is set; the layout, IsHard and the saved value stay as they are until
			// the next ChangeFocus, OnDestroy or quit.
			this.currentFocus = ID_NORMAL;
		}

		#endregion

		#region 終了アプリの時にフォーカスしていた部分のPlayerPrefsに記録

		private void OnDestroy()
		{
			PlayerPrefsManager.SetTitleMainMenuFocus(this.currentFocus);
		}

		private void OnApplicationQuit()
		{
			PlayerPrefsManager.SetTitleMainMenuFocus(this.currentFocus);
		}

		#endregion
	}
}
