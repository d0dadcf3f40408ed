/*
 * Drives the title's two start buttons, normal and hard, whose roles swap with
 * CommonManager.IsHard. Clicking the unselected button switches the mode and replays the swap
 * tweens and label changes, while clicking the selected one starts the game through
 * TitleSceneManager.OnClickDisplay. Hard mode can only be chosen once at least one area counts as
 * open; otherwise an info popup is shown and the mode stays normal. Init runs once, guarded by a
 * flag, and UpdateView redraws the whole display from the current mode.
 */
using UnityEngine;

namespace Obnedor
{
	/// <summary>
	/// タイトルのゲームスタート処理
	/// </summary>
	
	public class TitleGameStartDisplay : MonoBehaviour
	{
		/// <summary>
		/// ハードモード枠
		/// </summary>
		[SerializeField]
		private UISprite hardFrameSprite;

		/// <summary>
		/// ノーマルモードを表すラベル
		/// </summary>
		[SerializeField]
		private UILabel normalLabel;

		/// <summary>
		/// ハードモードを表すラベル
		/// </summary>
		[SerializeField]
		private UILabel hardLabel;

		/// <summary>
		/// ノーマルボタンのスケール
		/// </summary>
		[SerializeField]
		private TweenScale normalScale;

		/// <summary>
		/// ハードボタンのスケール
		/// </summary>
		[SerializeField]
		private TweenScale hardScale;

		/// <summary>
		/// ノーマルボタンの位置
		/// </summary>
		[SerializeField]
		private TweenPosition normalPosition;

		/// <summary>
		/// ハードボタンの位置
		/// </summary>
		[SerializeField]
		private TweenPosition hardPosition;

		/// <summary>
		/// メニューはじっこのアレ
		/// </summary>
		[SerializeField]
		private UISprite arrowSprite;

		/// <summary>
		/// 初期化終了フラグ
		/// </summary>
		private bool initFlg;

		// Use this for initialization
		void Start()
		{
			Init();
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public void Init()
		{
			// Init is public and is also called from Start, so the flag turns every call after the
			// first into a no-op.
			if (this.initFlg)
			{
				return;
			}
			this.initFlg = true;

			CommonManager commonManager = CommonManager.GetInstance();
			// When hard was saved, the normal click flips IsHard to false and the hard click flips
			// it back, which repeats the open-area check; if no area is open, the mode ends as
			// normal and the popup is shown.
			if (commonManager.IsHard)
			{
				OnClickNormalButton();
				OnClickHardButton();
			}
			UpdateView();
		}

		/// <summary>
		/// 表示を更新
		/// </summary>
		public void UpdateView()
		{
			CommonManager commonManager = CommonManager.GetInstance();
			bool isHard = commonManager.IsHard;
			bool isShowHardArrow = PlayerPrefsManager.IsShowHardArrow();
			// The arrow is only switched on here; only choosing hard mode turns it off.
			if (isShowHardArrow)
			{
				this.arrowSprite.gameObject.SetActive(true);
			}
			UpdateAnimation(isHard);
			UpdateButtonLabel(isHard);
			UpdateHardButtonColor();
		}

		/// <summary>
		/// アニメーションを更新
		/// </summary>
		private void UpdateAnimation(bool isHard)
		{
			if (isHard)
			{
				this.normalScale.from = new Vector3(1.15f, 1.15f, 0f);
				this.normalScale.to = new Vector3(0.45f, 0.45f, 0f);
				this.normalPosition.from = new Vector3(-80f, 0f, 0f);
				this.normalPosition.to = new Vector3(-320f, 0f, 0f);
				this.hardScale.from = new Vector3(0.45f, 0.45f, 0f);
				this.hardScale.to = new Vector3(1.15f, 1.15f, 0f);
				this.hardPosition.from = new Vector3(320f, 0f, 0f);
				this.hardPosition.to = new Vector3(80f, 0f, 0f);
			}
			else
			{
				this.normalScale.from = new Vector3(0.45f, 0.45f, 0f);
				this.normalScale.to = new Vector3(1.15f, 1.15f, 0f);
				this.normalPosition.from = new Vector3(-320f, 0f, 0f);
				this.normalPosition.to = new Vector3(-80f, 0f, 0f);
				this.hardScale.from = new Vector3(1.15f, 1.15f, 0f);
				this.hardScale.to = new Vector3(0.45f, 0.45f, 0f);
				this.hardPosition.from = new Vector3(80f, 0f, 0f);
				this.hardPosition.to = new Vector3(320f, 0f, 0f);
			}
			// Resetting each tweenFactor to 0 before PlayForward makes the tweens start from the
			// new from values, so a swap always plays its full distance, e.g. choosing hard moves
			// the normal button from x -80 to -320 while it shrinks from 1.15 to 0.45.
			this.normalScale.tweenFactor = 0f;
			this.normalPosition.tweenFactor = 0f;
			this.hardScale.tweenFactor = 0f;
			this.hardPosition.tweenFactor = 0f;
			this.normalScale.PlayForward();
			this.normalPosition.PlayForward();
			this.hardScale.PlayForward();
			this.hardPosition.PlayForward();
		}

		/// <summary>
		/// ボタンのラベルを更新
		/// </summary>
		private void UpdateButtonLabel(bool isHard)
		{
			// The selected mode's label gets the start text appended and the smaller size of 40,
			// while the other label stays plain at 55.
			if (isHard)
			{
				this.normalLabel.text = Localization.Get("normal");
				this.hardLabel.text = Localization.Get("hard") + " " + Localization.Get("start");
				this.normalLabel.fontSize = 55;
				this.hardLabel.fontSize = 40;
			}
			else
			{
				this.normalLabel.text = Localization.Get("normal") + " " + Localization.Get("start");
				this.hardLabel.text = Localization.Get("hard");
				this.normalLabel.fontSize = 40;
				this.hardLabel.fontSize = 55;
			}
		}

		/// <summary>
		/// ハードボタンの枠の色を更新
		/// </summary>
		private void UpdateHardButtonColor()
		{
			if (IsMouseAreaClear())
			{
				this.hardFrameSprite.color = new Color32(255, 0, 255, 255);
			}
			else
			{
				this.hardFrameSprite.color = new Color32(128, 0, 128, 255);
			}

			// TweenColorがついているなら、それに色を更新させます
			TweenColorMultipleWithChildren tweenColor = this.hardFrameSprite.GetComponent<TweenColorMultipleWithChildren>();
			if (tweenColor != null)
			{
				tweenColor.UpdateStartColor();
			}
		}

		/// <summary>
		/// ノーマルボタンをクリックしたときの処理
		/// </summary>
		private void OnClickNormalButton()
		{
			CommonManager common = CommonManager.GetInstance();
			if (common.IsHard)
			{
				bool isShowHardArrow = PlayerPrefsManager.IsShowHardArrow();
				if (isShowHardArrow)
				{
					this.arrowSprite.gameObject.SetActive(true);
				}
				common.IsHard = false;
				UpdateAnimation(false);
				UpdateButtonLabel(false);
			}
			else
			{
				// Clicking normal while normal is already selected starts the game instead of
				// changing the mode.
				TitleSceneManager sceneManager = ShanghaiTools.FindObject<TitleSceneManager>();
				sceneManager.OnClickDisplay();
			}
		}

		/// <summary>
		/// ハードボタンをクリックしたときの処理
		/// </summary>
		private void OnClickHardButton()
		{
			CommonManager common = CommonManager.GetInstance();
			if (common.IsHard)
			{
				TitleSceneManager sceneManager = ShanghaiTools.FindObject<TitleSceneManager>();
				sceneManager.OnClickDisplay();
			}
			else
			{
				if (!IsMouseAreaClear())
				{
					OpenNoChangeHardModePopup();
				}
				else
				{
					bool isShowHardArrow = PlayerPrefsManager.IsShowHardArrow();
					if (isShowHardArrow)
					{
						this.arrowSprite.gameObject.SetActive(false);
					}
					common.IsHard = true;
					UpdateAnimation(true);
					UpdateButtonLabel(true);
				}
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
			// True when StageDataUtil.CalcAreaOpenCounter reports at least one open area for the
			// saved status.
			return StageDataUtil.CalcAreaOpenCounter(shStatus) > 0;
		}

		#endregion
	}
}
