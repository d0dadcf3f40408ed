/*
 * Shown when play reaches a deadlock; offers retry, undo, unlock and give up. Each action sets
 * OnCloseFinish, closes this popup and opens the next step. Most follow-up popups create a fresh
 * NormalDeadlockPopup when they close, so the player comes back here until an action goes through.
 * Costs depend on ShanghaiSceneManager state. An unlocked stage acts without cost. With crystal
 * pieces in use, running out of free counts leads to crystal-piece popups. Retries on a locked
 * stage otherwise spend a heart through a main-status request before RetrySame runs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Renvotor;

namespace Obnedor
{
	/// <summary>
	/// 通常デッドロックポップアップ.
	/// </summary>
	public class NormalDeadlockPopup : DeadlockPopup
	{
		/// <summary>
		/// リトライボタン.
		/// </summary>
		[SerializeField]
		private MainGameOperationButton retryButton;

		/// <summary>
		/// Its color and collider are switched off to disable unlocking on a stage that is already
		/// unlocked.
		/// </summary>
		[SerializeField]
		private UISprite unlockButtonSprite;

		/// <summary>
		/// アンロック可能で日本語の場合に利用するGameObject.
		/// </summary>
		[SerializeField]
		private GameObject viewJa;

		/// <summary>
		/// アンロック可能でアメリカ英語の場合に利用するGameObject.
		/// </summary>
		[SerializeField]
		private GameObject viewUs;

		/// <summary>
		/// アンロック可能でアメリカ英語の場合に利用するCrystalPieceView.
		/// </summary>
		[SerializeField]
		private CrystalPieceView crystalPieceViewUs;

		/// <summary>
		/// アンロック可能で日本語の場合に利用するStaminaView.
		/// </summary>
		[SerializeField]
		private StaminaView staminaViewJa;

		/// <summary>
		/// アンロック可能でアメリカ英語の場合に利用するStaminaView.
		/// </summary>
		[SerializeField]
		private StaminaView staminaViewUs;

		/// <summary>
		/// 広告動画クリック時のコールバック.
		/// </summary>
		public Action OnAdVideoClick { get; set; }

		/// <summary>
		/// 初期化.
		/// </summary>
		protected override void Start()
		{
			base.Start();
			
			// The default on close is to reopen a new deadlock popup. Button handlers overwrite
			// this before closing to go somewhere else.
			OnCloseFinish = () => {
				PopupUtil.CreatePopup<NormalDeadlockPopup>();
			};
		}

		/// <summary>
		/// 表示状態を更新する.
		/// </summary>
		protected override void UpdateView()
		{
			base.UpdateView();

			ShanghaiStatus status = UserDataUtil.GetShanghaiStatus();
			
			// Which view is activated follows status.UsePiece; the other view is not touched here.
			if (status.UsePiece)
			{
				// 言語とステータスに応じてGameObjectの表示を切り替える.
				viewUs.SetActive(true);
				
				staminaViewUs.UpdateView();
				crystalPieceViewUs.CrystalPieceCount = status.CrystalPieceCnt;
			}
			else
			{
				// 言語とステータスに応じてGameObjectの表示を切り替える.
				viewJa.SetActive(true);
				
				staminaViewJa.UpdateView();
			}

			ShanghaiSceneManager scene = ShanghaiTools.FindObject<ShanghaiSceneManager>();
			// The retry button is given the scene's retry counter.
			retryButton.SetData(scene.Counter.Retry);
			
			if (scene.IsUnlockStage)
			{
				DisableUnlockButton();
			}
		}

		/// <summary>
		/// アンロックボタンを無効にする.
		/// </summary>
		private void DisableUnlockButton()
		{
			unlockButtonSprite.color = Consts.DISABLE_BUTTON_COLOR;
			unlockButtonSprite.GetComponent<Collider>().enabled = false;
		}

		/// <summary>
		/// リトライボタン.
		/// </summary>
		private void OnClickRetryButton()
		{
			ShanghaiSceneManager scene = ShanghaiTools.FindObject<ShanghaiSceneManager>();
			// SelectMenu is recorded before the isPushButton check, so it updates even on ignored
			// taps.
			scene.SelectMenu = MainGameMenu.ButtonType.Retry;
			
			if (isPushButton)
			{
				return;
			}
			
			// If the scene opens a guide popup, this popup closes with no follow-up, and the
			// guide's close reopens the deadlock popup.
			GuideItemPopup popup = scene.TryOpenGuideUnlockItem();
			
			if (popup != null) // すでにポップアップを開く処理が発生しているなら.
			{
				popup.OnCloseFinish = () => {
					// 諸々の条件を無視して,必ず表示.
					PopupUtil.CreatePopup<NormalDeadlockPopup>();
				};
				
				OnCloseFinish = null;
				OnClose();
				return;
			}
			
			// CanRetry may itself close this popup toward another popup and return false.
			if (!CanRetry())
			{
				return;
			}
			
			isPushButton = true;

			// Locked stage: with pieces in use and no free retries left, the crystal-piece flow
			// runs; every other case spends a heart. Unlocked stage: the retry runs straight after
			// the close.
			if (!scene.IsUnlockStage)
			{
				if (scene.UsePiece)
				{
					if (scene.Counter.Retry.RemainingFree <= 0)
					{
						NoCountProcess();
					}
					else
					{
						SendHeartPayment();
					}
				}
				else
				{
					SendHeartPayment();
				}
			}
			else
			{
				OnCloseFinish = () => {
					OnRetry();
				};
				
				OnClose();
			}
		}

		/// <summary>
		/// アンロックボタン.
		/// </summary>
		private void OnClickUnlockButton()
		{
			ShanghaiSceneManager scene = ShanghaiTools.FindObject<ShanghaiSceneManager>();
			
			if (scene.IsUnlockStage)
			{
				return;
			}
			
			OnCloseFinish = () => {
				PopupUtil.CreatePopup<UnlimitedItemPopup>();
			};
			
			OnClose();
		}
		
		/// <summary>
		/// リトライする.
		/// </summary>
		private void OnRetry()
		{
			ShanghaiSceneManager scene = ShanghaiTools.FindObject<ShanghaiSceneManager>();
			scene.RetrySame(true);
		}
		
		/// <summary>
		/// インフィニティリトライボタンのアニメーションを再生する.<br/>
		/// </summary>
		public override void PlayInfiniteOperationsAnimation()
		{
			base.PlayInfiniteOperationsAnimation();
			retryButton.PlayAnimation();
		}

		/// <summary>
		/// リトライ可能か.
		/// </summary>
		private bool CanRetry()
		{
			// The starting value is whether one stamina is available. It is forced true when
			// pieces are in use with no free retries left, since the crystal flow handles cost,
			// and on an unlocked stage. Without pieces on a locked stage, fewer than 1 free retry
			// opens the unlimited item popup instead.
			bool isCanRetry = UserDataUtil.IsSufficientStamina(1);
			ShanghaiSceneManager scene = ShanghaiTools.FindObject<ShanghaiSceneManager>();
			
			if (scene.UsePiece)
			{
				if (scene.Counter.Retry.RemainingFree <= 0)
				{
					isCanRetry = true;
				}
			}
			else
			{
				if (!scene.IsUnlockStage)
				{
					if (scene.Counter.Retry.RemainingFree < 1)
					{
						OnCloseFinish = () =>
						{
							PopupUtil.CreatePopup<UnlimitedItemPopup>();
						};

						OnClose();
						return false;
					}
				}
			}
			
			if (scene.IsUnlockStage)
			{
				isCanRetry = true;
			}
			
			// Not enough stamina: the retry popup opens after this one closes.
			if (!isCanRetry) // ハートが足りないなら、ハート不足ポップアップ.
			{
				OnCloseFinish = () => {
					OpenShortageStaminaPopup();
				};
				
				OnClose();
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// アンドゥボタンを押した際の処理.
		/// </summary>
		protected override void OnClickUndoButton()
		{
			ShanghaiSceneManager scene = ShanghaiTools.FindObject<ShanghaiSceneManager>();
			// As with retry, SelectMenu is set before the tap guard.
			scene.SelectMenu = MainGameMenu.ButtonType.Undo;

			if (isPushButton)
			{
				return;
			}
			
			if (!CanUndo())
			{
				return;
			}
			
			isPushButton = true;
			
			if (!scene.IsUnlockStage)
			{
				ShanghaiStatus status = UserDataUtil.GetShanghaiStatus();

				// With pieces in use and no free undos left, the skip-confirmation preference
				// decides. If it is set, 8 or more pieces undo directly, and fewer open the
				// shortage popup, whose follow-up runs UseCrystalPieceUndo. If it is not set, the
				// confirmation popup opens.
				if (status.UsePiece)
				{
					if (scene.Counter.Undo.RemainingFree <= 0)
					{
						bool isDisableUseCrystalPiecePopup = PlayerPrefsManager.IsDisableUseCrystalPiecePopup();

						if (isDisableUseCrystalPiecePopup)
						{
							if (status.CrystalPieceCnt >= 8)
							{
								OnCloseFinish = () => {
									scene.UseCrystalPieceUndo();
								};
							}
							else
							{
								OnCloseFinish = () => {
									OpenShortageCrystalPiecePopup(() => {
										scene.UseCrystalPieceUndo();
									});
								};
							}
						}
						else
						{
							OnCloseFinish = () => {
								OpenUseCrystalPiecePopup(MainGameMenu.ButtonType.Undo);
							};
						}
						
						OnClose();
					}
					else
					{
						OnCloseFinish = () => {
							OnUndo();
						};
						
						OnClose();
					}
				}
				else
				{
					OnCloseFinish = () => {
						OnUndo();
					};
			
					OnClose();
				}
			}
			else
			{
				OnCloseFinish = () => {
					OnUndo();
				};

				OnClose();
			}
		}

		/// <summary>
		/// あきらめるボタンを押した際の処理.
		/// </summary>
		protected override void OnClickGiveUpButton()
		{
			OnCloseFinish = () => {
				OpenGiveUpPopup();
			};
			
			OnClose();
		}
		
		/// <summary>
		/// 回数ゼロの時の処理.
		/// </summary>
		private void NoCountProcess()
		{
			// The same preference check as undo, but the threshold is 30 pieces. At 30 or more the
			// retry crystal popup opens rather than acting directly.
			bool isDisableUseCrystalPiecePopup = PlayerPrefsManager.IsDisableUseCrystalPiecePopup();
	
			if (isDisableUseCrystalPiecePopup)
			{
				ShanghaiStatus status = UserDataUtil.GetShanghaiStatus();
				
				if (status.CrystalPieceCnt >= 30)
				{
					OnCloseFinish = () => {
						OpenRetryUseCrystalPiecePopup();
					};
				}
				else
				{
					OnCloseFinish = () => {
						OpenShortageCrystalPiecePopup(() => {
							ShanghaiSceneManager s = ShanghaiTools.FindObject<ShanghaiSceneManager>();
							s.UseCrystalPieceRetry();
						});
					};
				}
			}
			else
			{
				OnCloseFinish = () => {
					OpenUseCrystalPiecePopup(MainGameMenu.ButtonType.Retry);
				};
			}
			
			OnClose();
		}

		/// <summary>
		/// あきらめるポップアップを開く.
		/// </summary>
		private void OpenGiveUpPopup()
		{
			ShanghaiSceneManager scene = ShanghaiTools.FindObject<ShanghaiSceneManager>();
			GiveUpPopup popup = scene.OpenGiveUpPopup();
			
			popup.OnCloseFinish = () => {
				PopupUtil.CreatePopup<NormalDeadlockPopup>();
			};
		}

		/// <summary>
		///　無限アイテムポップアップを開く.
		/// </summary>
		/// <param name="isPushUnlockButton">リトライデッドロックでアンロックボタンが押されたことを判定するフラグ.falseなら、リトライボタンが押された</param>
		private void OpenUnlimitedItemPopupFromUnlock(bool isPushUnlockButton)
		{
			UnlimitedItemPopup popup = PopupUtil.CreatePopup<UnlimitedItemPopup>();
			popup.OnLeftButtonCloseFinish = () => {
				NormalDeadlockPopup p = PopupUtil.CreatePopup<NormalDeadlockPopup>();
				p.PlayInfiniteOperationsAnimation();
			};
			
			popup.OnCloseFinish = () => {
				if (isPushUnlockButton)
				{
					PopupUtil.CreatePopup<NormalDeadlockPopup>();
				}
				else
				{
					ShanghaiSceneManager scene = ShanghaiTools.FindObject<ShanghaiSceneManager>();
					if (scene.IsUnlockStage || scene.Counter.Retry.RemainingFree >= 1)
					{
						RetryPopup _popup = PopupUtil.CreatePopup<RetryPopup>();
						_popup.OnCloseFinish = () => {
							PopupUtil.CreatePopup<NormalDeadlockPopup>();
						};
					}
					else
					{
						PopupUtil.CreatePopup<NormalDeadlockPopup>();
					}
				}
			};
		}

		/// <summary>
		/// ハート不足ポップアップを開く.
		/// </summary>
		private void OpenShortageStaminaPopup()
		{
			RetryPopup popup = PopupUtil.CreatePopup<RetryPopup>();
			popup.OnCloseFinish = () => {
				PopupUtil.CreatePopup<NormalDeadlockPopup>();
			};
		}
		
		/// <summary>
		/// クリスタルかけらを利用するポップアップを開く.
		/// </summary>
		private void OpenRetryUseCrystalPiecePopup()
		{
			ShanghaiSceneManager scene = ShanghaiTools.FindObject<ShanghaiSceneManager>();
			RetryPopup popup = PopupUtil.CreatePopup<RetryPopup>();
			// The left button runs the crystal-piece retry; the close callback reopens the
			// deadlock popup.
			popup.OnLeftButtonCloseFinish = () => {
				scene.UseCrystalPieceRetry();
			};
			
			popup.OnCloseFinish = () => {
				PopupUtil.CreatePopup<NormalDeadlockPopup>();
			};
		}

		/// <summary>
		/// クリスタルかけらを利用するポップアップを開く.
		/// </summary>
		/// <param name="type">ボタンの種類.</param>
		private void OpenUseCrystalPiecePopup(MainGameMenu.ButtonType type)
		{
			UseCrystalPiecePopup popup = PopupUtil.CreatePopup<UseCrystalPiecePopup>();
			popup.ButtonType = type;
			
			popup.OnCloseFinish = () => {
				PopupUtil.CreatePopup<NormalDeadlockPopup>();
			};
		}
		
		/// <summary>
		/// クリスタルのかけらが不足しているときの通知ポップアップを開く.
		/// </summary>
		/// <param name="onNextPopupCloseFinish">このあと出現するポップアップ(デッドロック以外)の閉じるアニメーションが終了したあとにコールされるコールバック.</param>
		private void OpenShortageCrystalPiecePopup(Action onNextPopupCloseFinish)
		{
			ShortageCrystalPiecePopup popup = PopupUtil.CreatePopup<ShortageCrystalPiecePopup>();
			popup.OnCloseFinish = () => {
				PopupUtil.CreatePopup<NormalDeadlockPopup>();
			};

			// Passed through for the popup that follows the shortage notice, not for the shortage
			// popup's own close.
			popup.OnNextPopupCloseFinish = onNextPopupCloseFinish;
		}
		
		/// <summary>
		/// ハートの消費通信.
		/// </summary>
		private void SendHeartPayment()
		{
			Indicator.Show();
				
			// On timeout, a popup with no retry is shown and the button lock is cleared so the
			// player can tap again.
			Indicator.SetCallback(() => {
				Indicator.OpenTimeOutPopup(false);
				isPushButton = false;
			});
			
			ShanghaiStatus status = UserDataUtil.GetShanghaiStatus();
			Dictionary<string, object> param = new Dictionary<string, object>() {
				{ "heart_payment", 1 }
			};
			
			if (CommonManager.GetInstance().type == DebugTool.ConnectionType.NormalDeadlockPopup_SendHeartPayment)
			{
				CommunicationUtil.isDebug = true;
			}
			
			CommunicationUtil.MainStatus((result) => {
				try
				{
					MainStatus cs = new MainStatus(result);
					status.SetMainStatus(cs);
					
					// RetrySame runs only after the heart payment has been stored and this popup
					// has closed.
					OnCloseFinish = () => {
						OnRetry();
					};
					
					OnClose();
				}
				catch (System.ArgumentException exception)
				{
					// A failure shows an error with no retry and clears the lock; this popup stays
					// open.
					PopupUtil.CommunicationError(result, false);
					
					isPushButton = false;
					
					DeviceConsole.Log("-SH-:Exception " + exception);
				}
				catch (System.Exception exception)
				{
					PopupUtil.CommunicationError(result, false);
					
					isPushButton = false;
					DeviceConsole.Log("-SH-:Exception " + exception);
				}
				
				Indicator.Stop();
				
			}, CommunicationUtil.CreateParam(param));
		}
		
		/// <summary>
		/// 削除時の処理.
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();
		}
	}
}
