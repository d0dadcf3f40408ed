/*
 * Runs a slide-out menu of buttons opened by a home button. Init records each button's shown
 * position and the hide position, then Show and Hide animate all buttons between them with
 * staggered delays. Most On… handlers ignore presses until the stage select scene, if one is
 * present, has finished its init, and while a common menu is open. With fixedShowOnly the menu
 * starts shown and stays shown. For beginner users the whole menu is deactivated.
 */
using UnityEngine;
using System;

namespace Obnedor
{
	public class MyMenuButton : UIBase
	{
		// シングルトンのキャッシュ
		private CommonManager _commonManager;
		private DataManager _dataManager;
		private OptionManager _optionManager;

		[SerializeField] bool fixedShowOnly = true;					// 表示固定
		[SerializeField] UnityEngine.Transform hidePositionTrans;	// 非表示時の座標取得用のTrans
		[SerializeField] float duration = 0.35f;					// 表示/非表示の時間
		[SerializeField] float delayStart = 0.1f;					// 開始ボタンの遅延の時間
		[SerializeField] float delayDist = 0.025f;					// ボタン毎の遅延の差分
		[SerializeField] float delayMin = 0.025f;					// ボタンごとの遅延の最小時間
		[SerializeField] AnimationCurve curve = AnimationCurve.Linear(0, 0, 1, 1);
		
		[SerializeField] bool enableCloseCollider = false;
		[SerializeField] GameObject closeCollider;
		[SerializeField] GotoMyPageButton mypageButton;
		[SerializeField] SimpleButton[] buttons;

		[SerializeField] GameObject newPresentIcon;
		
		Vector3[] showPos;
		Vector3 hidePos;
		
		public Action onMyPage;			// マイページへ戻る時のハンドラ
		public Action onFriendList;	//	持ちっ子一覧へ飛ぶときのハンドラ

		public bool		isAnimation	{ private set; get; }
		public bool		isShow { private set; get; }
		bool			isOpenCommonMenu;

		StageSelectVer2SceneManager stageSelectScene = null;

		/// <summary>
		/// Lazy singleton caches; dataManager is obtained through commonManager.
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
			private set
			{
				// コンパイルを戻すために置く
				_commonManager = value;
			}
		}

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

		protected OptionManager optionManager
		{
			get
			{
				if (_optionManager == null)
				{
					_optionManager = OptionManager.Instance;
				}
				return _optionManager;
			}
		}

		/// <summary>
		/// True when Init found no StageSelectVer2SceneManager; otherwise this waits for that
		/// scene's init to finish.
		/// </summary>
		private bool isPushPossible
		{
			get{
				if(stageSelectScene != null)
				{
					return stageSelectScene.isInitFinish;
				}
				return true;
			}
		}
		
		public void Init()
		{
			stageSelectScene = ShanghaiTools.FindObject<StageSelectVer2SceneManager>();

			showPos = new Vector3[buttons.Length];
			int count = 0;
			foreach (SimpleButton b in buttons)
			{
				showPos[count] = b.lpos;
				b.ta.animationCurve = curve;
				b.tp.animationCurve = curve;
				count++;
			}
			hidePos = hidePositionTrans.localPosition;

			newPresentIcon.SetActive(dataManager.ShStatus.NewList);


			// 状態初期化
			isShow = false;
			// Show(false) then Hide(false) leaves every tween at its hidden end. Show must come
			// first because Hide returns while isShow is false.
			if (!fixedShowOnly)
			{
				Show(false);
				Hide(false);
			}
			else
			{
				// 固定の場合、最初から表示する
				isShow = true;
			}

			if(!enableCloseCollider)
			{
				closeCollider.SetActive(false);
			}

			CheckBeginner();
		}
		
		/**
		 * 表示
		 */
		public void Show(bool animation = true)
		{
			if (isShow) { return; }
			
			if (enableCloseCollider)
			{
				closeCollider.SetActive(true);
			}

			int count = 0;
			TweenAlpha tween = null;
			// Delays shrink from one button to the next but stop at delayMin. With the defaults
			// they run 0.1, 0.075, 0.05, 0.025, 0.025, so the first button starts last.
			float curTime = delayStart;
			foreach (SimpleButton b in buttons)
			{
				b.Move(hidePos, showPos[count], duration, curTime);
				tween = b.Fade(0f, 1f, duration, curTime);
				curTime = Mathf.Max(delayMin, curTime - delayDist);
				count++;
			}

			if (animation)
			{
				isAnimation = true;
				// isAnimation clears when the fade of the last button in the array finishes.
				EventDelegate.Set(tween.onFinished, LambdaCallback.Create(gameObject, () => {
					isAnimation = false;
				}, true).Exec);
			}
			else
			{
				foreach (SimpleButton b in buttons)
				{
					// Without animation the tweens jump straight to their end state.
					b.SetTweenFactor(1f);
				}
				isAnimation = false;
			}
			isShow = true;
		}
		
		/**
		 * 非表示
		 */
		public void Hide(bool animation = true)
		{
			// 固定の場合は動かしていけない
			if (fixedShowOnly) { return; }

			if (!isShow) { return; }
			
			closeCollider.SetActive(false);

			int count = 0;
			TweenAlpha tween = null;
			float curTime = delayStart;
			foreach (SimpleButton b in buttons)
			{
				// Plays the tweens set up by Show backwards, so the buttons return to hidePos and
				// to transparent.
				b.tp.PlayReverse();
				b.ta.PlayReverse();
				tween = b.ta;
				curTime = Mathf.Max(delayMin, curTime - delayDist);
				count++;
			}

			if (animation)
			{
				isAnimation = true;
				EventDelegate.Set(tween.onFinished, LambdaCallback.Create(gameObject, () => {
					isAnimation = false;
				}, true).Exec);
			}
			else
			{
				foreach (SimpleButton b in buttons)
				{
					// Factor 0 puts each tween at its start, which is the hidden state.
					b.SetTweenFactor(0f);
				}
				isAnimation = false;
			}
			isShow = false;
		}
		
		void OnMyHome()
		{
			if (!isPushPossible)
			{
				return;
			}

			if(isOpenCommonMenu)
			{
				return;
			}

			// 非表示中なら開く、表示済みならホームに戻る
			if (isShow)
			{
				if (onMyPage != null)
				{
					onMyPage();
				}
			}
			else
			{
				Show();
			}
		}
		
		void OnFriendsList()
		{
			if (!isPushPossible)
			{
				return;
			}
			
			if(isOpenCommonMenu)
			{
				return;
			}

			if (onFriendList != null)
			{
				onFriendList();
			}
		}
		
		void OnInquiry()
		{
			if (!isPushPossible)
			{
				return;
			}

			if(isOpenCommonMenu)
			{
				return;
			}

			CommunicationUtil.SendUserInquirycode();
		}
		
		void OnUserGuide()
		{
			if (!isPushPossible)
			{
				return;
			}

			if(isOpenCommonMenu)
			{
				return;
			}

			CommunicationUtil.SendUserInquirycode_UserGuide();
		}
		
		void OnPresent()
		{
			if(!isPushPossible)
			{
				return;
			}

			newPresentIcon.SetActive(false);
			
			PresentListPopup popup = PopupUtil.CreatePopup <PresentListPopup>(true, true);
			// After the present popup closes, the stage select scene, if one exists, refreshes its
			// status view.
			popup.OnCloseFinish = delegate() {
				// 再度菱カレーやボーナスの情報を更新
				var c = ShanghaiTools.FindObject<StageSelectVer2SceneManager>();
				if(c != null)
				{
					c.UpdateStatusView();
				}
			};
		}
		
		void OnClose()
		{
			Hide();
		}

		/// <summary>
		/// OnCommonMenuOpen and OnCommonMenuClose set the flag that makes the press handlers above
		/// ignore input.
		/// </summary>
		void OnCommonMenuOpen()
		{
			isOpenCommonMenu = true;
		}

		void OnCommonMenuClose()
		{
			isOpenCommonMenu = false;
		}

		void CheckBeginner()
		{
			// For beginner users this whole object is deactivated at the end of Init.
			var isBeginner = dataManager.ShStatus.CheckBeginnerUser();
			if(isBeginner)
			{
				Deactivate();
			}
		}

		public void SetDisableButtons()
		{
			foreach(var b in buttons)
			{
				// Unity's bool test skips missing or destroyed buttons; only the colliders are
				// disabled, and the visuals stay.
				if (b)
				{
					b.col.enabled = false;
				}
			}

			if (mypageButton)
			{
				mypageButton.col.enabled = false;
			}
		}
	}
}
