/*
 * Runs the my-page scene, which shows either the player's own profile or a friend's profile picked
 * through the static SetUserData before the scene loads. Start fetches friend info when it is
 * missing, then Init sets up the page variant, the clear-data delete button, the avatar sprite and
 * the user info view, and fades in. Button handlers open popups for choosing a base character; the
 * choice is sent through dataManager.SendFriendInfo and the avatar is then created or refreshed. A
 * full asset bundle download can also run, optionally after deleting every stored file, with a
 * progress view fed by three callbacks that read the downloader's queue.
 */
using UnityEngine;
using System.Collections;
using Obnedor;
using ShanghaiLib;

namespace Obnedor
{
	public class MyPageSceneManager : MyPageSceneManagerBase
	{
	
		[SerializeField]
		private UIBase mypageRoot = null;
		[SerializeField]
		private UILabel pageTitleLabel = null;
		[SerializeField]
		private MyPageUserInfoView userInfoView = null;
		[SerializeField]
		private GameObject newPresentIcon = null;

		[SerializeField]
		private SimpleButton[] friendDisableButtons = null;

		//=== avatar ===
		[SerializeField]
		private GameObject avatarAnchor = null;
		[SerializeField]
		private int avatarSize = 256;
		[SerializeField]
		private int avatarDepth = 53;
		[SerializeField]
		private AvatarEditView avatarEditView = null;
		[SerializeField]
		private SimpleButton characterSelectButton = null;
		[SerializeField]
		private GameObject iconSelectArrow = null;
		//==============

		// Asset Bundle
		[SerializeField]
		private AssetBundleDownloadProgress2 progress = null;

		// STAGE DATA(clear info) DELETE
		[SerializeField]
		private SimpleButton deleteClearInfoButton = null;

		//=== static parameter ===
		private static bool isFriendPage = false;
		//==========

		// MyAvatarData
		private AvatarItemData avatarItemData = null;
		
		// MyAvatarSprite
		private AvatarSprite avatar = null;
		
		// アセットバンドルダウンロード用
		private int assetBundleStartQueue = 0;
		/// <summary>
		/// Share of the overall bar worth one file, 1 / (starting queue length + 1); for a starting
		/// queue of 9 it is 0.1.
		/// </summary>
		private float assetBundleOneValue = 0f;
		
		/// <summary>
		/// Being static, this and isFriendPage survive the scene load, which is how SetUserData
		/// hands the friend over; on the own page InitMyPage overwrites it with the player's data.
		/// </summary>
		private static FriendList.FriendUserData userData = null;
		/// <summary>
		/// Must run before the scene starts so Init picks the friend page.
		/// </summary>
		public static void SetUserData(FriendList.FriendUserData userData)
		{
			MyPageSceneManager.userData = userData;
			isFriendPage = true;
		}

		/// <summary>
		/// Resets the static state so a later visit opens the player's own page unless SetUserData
		/// is called again.
		/// </summary>
		private void OnDestroy()
		{
			userData = null;
			isFriendPage = false;
		}

		/// <summary>
		/// Whichever branch runs, Init is called at most once; if the fetch callback fires later,
		/// the coroutine has already ended and Init runs from that callback.
		/// </summary>
		private IEnumerator Start()
		{
			newPresentIcon.SetActive (false);
			PlayBGM ();

			// Init needs FriendInfo, so it runs only after the fetch succeeds; on failure the page
			// goes back as its back button does.
			if (dataManager.FriendInfo == null)
			{
				dataManager.UpdateAllFriendInfo(
					() => 
					{
						Init();
					},
					(code) =>
					{
						DeviceConsole.Log("-SH-:UpdateAllFriendInfo Failed:" + code.ToString());
						OnBackScene();
					}
				);
			}
			else
			{
				Init();
			}

			yield break;
		}

		/// <summary>
		/// The Init* methods must run first because CreateAvatarSprite reads the avatarItemData
		/// they build, and userInfoView receives the userData they leave behind.
		/// </summary>
		private void Init()
		{
			if (isFriendPage)
			{
				InitFriendPage();
			}
			else
			{
				InitMyPage();
			}

			UpdateDeleteClearInfoButton();
			
			CreateAvatarSprite();
			
			userInfoView.Init(userData);
			StartCoroutine(InitFinish());
		}

		/// <summary>
		/// After the fade-in and a short pause, the present list opens only when the previous scene
		/// asked for it; the parameter is removed first so it opens once.
		/// </summary>
		private IEnumerator InitFinish()
		{
			yield return StartCoroutine(FadeIn());
			yield return new WaitForSeconds(0.065f);

			if( commonManager.ContainsNextSceneParam(NextSceneParamKey.ShowPresentList) )
			{
				commonManager.RemoveNextSceneParam(NextSceneParamKey.ShowPresentList);
				ShowPresentListPopup();
			}
		}

		/// <summary>
		/// Creates the sprite once, and only for a base character above 0; a player without one
		/// gets it later from AvatarCharacterSelectFinish2, while the friend page forces a value of
		/// at least 1.
		/// </summary>
		private void CreateAvatarSprite()
		{
			if (avatar == null && avatarItemData.base_chara > 0)
			{
				AvatarItemData avatarData = avatarItemData;
				if (avatarData == null)
				{
					avatarData = new AvatarItemData();
				}
				
				avatar = AvatarSpriteManager.CreateFriendIcon(avatarAnchor);
				avatar.OnStart();
				avatar.SetIcon(avatarData);
				avatar.SetSize( avatarSize );
				avatar.SetDepth( avatarDepth );
			}
			
		}

		private void ShowPresentListPopup()
		{
			PopupUtil.CreatePopup<PresentListPopup>(true, true);
		}

		//--------------------------------------
		// OnTouch
		//--------------------------------------
		private void CheckAvatarCharacterSelect()
		{
			// Only the player's own page with no base character chosen yet opens the selection.
			if (!isFriendPage && dataManager.FriendInfo.base_chara <= 0)
			{
				var popup = PopupUtil.CreatePopup<CharacterSelectPopup>(true, true);
				popup.Init();
				popup.OnCloseFinish = () => 
				{
					AvatarCharacterNoSelectFinish();
				};
				popup.OnSelectFinish = () => 
				{
					AvatarCharacterSelectFinish();
				};
				// The page is faded out while the popup is up; cancel fades it back at once, while
				// a selection keeps it hidden until AvatarCharacterSelectFinish2 runs.
				mypageRoot.Fade(0f, 0.2f, 0f, null);
			}
		}

		private void OnIconSelect()
		{
			if (!isFriendPage && dataManager.FriendInfo.base_chara <= 0)
			{
				var popup = PopupUtil.CreatePopup<CharacterIconSelectPopup>(true, true);
				popup.Init();
				popup.OnCloseFinish = () => 
				{
					AvatarCharacterNoSelectFinish();
				};
				popup.OnSelectFinish = () => 
				{
					AvatarCharacterSelectFinish();
				};
			}

			// The hint arrow is hidden on every tap, whether or not a popup opened.
			iconSelectArrow.SetActive(false);
		}

		// 顔アイコン選択キャンセル
		private void AvatarCharacterNoSelectFinish()
		{
			mypageRoot.Fade(1f, 0.2f, 0f, null);
		}

		// 顔アイコン選択確認
		private void AvatarCharacterSelectFinish()
		{
			// The confirmation text names the character by building a localization key from the
			// current base_chara; closing the popup starts the send.
			SimpleMiniPopup popup = PopupUtil.CreatePopup<SimpleMiniPopup>(true, true);
			popup.Title = Localization.Get("popup_info_title");
			popup.Body = string.Format(Localization.Get("mypage_charaselect_select_finish"), Localization.Get("mypage_avatarchara_name_" + dataManager.FriendInfo.base_chara.ToString()));
			popup.OnCloseFinish = () => 
			{
				SendFriendInfo_AvatarChange();
			};
		}

		private void AvatarCharacterSelectFinish2()
		{
			// Rebuilds the avatar data from the updated friend info, then either creates the first
			// sprite or tells the edit view the base character changed.
			avatarItemData = new AvatarItemData(dataManager.FriendInfo);

			characterSelectButton.Deactivate();
			
			if (avatar == null)
			{
				CreateAvatarSprite();
			}
			else
			{
				avatarEditView.BaseCharacterChange();
			}

			mypageRoot.Fade(1f, 0.2f, 0f, null);
		}

		//--------------------------------------
		// Network
		//--------------------------------------
		private void SendFriendInfo_AvatarChange()
		{
			// Success and failure both continue to AvatarCharacterSelectFinish2, so the page
			// updates locally even when the send fails; failure is only logged.
			dataManager.SendFriendInfo("set", 
				() => 
				{
					AvatarCharacterSelectFinish2();
				}, 
				(code) => 
				{
					DeviceConsole.Log("-SH-:SendFriendInfo_AvatarChange Failed:" + code.ToString());
					AvatarCharacterSelectFinish2();
				});
		}

		//--------------------------------------
		// Init Mypage or Friend Page
		//--------------------------------------
		private void InitMyPage()
		{
			avatarItemData = new AvatarItemData(dataManager.FriendInfo);
			// Replaces any leftover static value with the player's own data, which Init then
			// passes to userInfoView.
			userData = UserDataUtil.GetFriendUserData();
			newPresentIcon.SetActive (dataManager.ShStatus.NewList);

			characterSelectButton.Deactivate();
			bool showArrow = false;
			if (dataManager.FriendInfo.base_chara <= 0)
			{
				characterSelectButton.Activate();
				// The stored arrow flag is read and then written as 0 right away.
				showArrow = PlayerPrefsManager.GetMypageSelectIconArrow();
				PlayerPrefsManager.SetMypageSelectIconArrow(0);
			}
			else
			{
				characterSelectButton.Deactivate();
				showArrow = false;
			}

			iconSelectArrow.SetActive(showArrow);
		}

		private void InitFriendPage()
		{
			// 対象以外のボタンを死亡させる
			if (friendDisableButtons != null && friendDisableButtons.Length >= 1)
			{
				// Null entries are skipped; a null or empty array leaves every button as it is.
				for (int i = 0; i < friendDisableButtons.Length; i++)
				{
					if (friendDisableButtons[i] == null)
					{
						continue;
					}
					
					friendDisableButtons[i].ChangeEnable(false, false);
				}
			}
			iconSelectArrow.SetActive(false);
			
			avatarItemData = null;
			avatarItemData = new AvatarItemData(dataManager.FriendList.GetUserData(userData.member));
			NGUIUtility.SetLocalizeKey(pageTitleLabel, "mypage_userinfo_title_friend");
			
			// A friend without a base character is shown with character 1, which also lets
			// CreateAvatarSprite build the sprite.
			if (avatarItemData.base_chara <= 0)
			{
				avatarItemData.base_chara = 1;
			}
			
			characterSelectButton.Deactivate();
		}
		//--------------------------------------

		private void OnSelectCharacter()
		{
			var popup = PopupUtil.CreatePopup<CharacterSelectPopup>(true, true);
			popup.Init();
			popup.OnCloseFinish = () => 
			{
				AvatarCharacterNoSelectFinish();
			};
			popup.OnSelectFinish = () => 
			{
				AvatarCharacterSelectFinish();
			};
			mypageRoot.Fade(0f, 0.2f, 0f, null);
		}
		//--------------------------------------
		// HeaderIcon method
		//--------------------------------------
		private void OnUserGuide()
		{
			CommunicationUtil.SendUserInquirycode_UserGuide ();
		}
		private void OnFriendsList()
		{
			// Tells the friend list scene to come back to this page.
			commonManager.AddNextSceneParam(NextSceneParamKey.FriendListBackScene, "MyPage", true);
			SceneChange("FriendsList");
		}

		private void OnBackScene()
		{
			// A friend page always returns to the friend list; the own page uses the back-scene
			// parameter set by the caller, falling back to Title when it is absent or empty.
			string sceneName = "FriendsList";
			if (!isFriendPage)
			{
				sceneName = commonManager.GetNextSceneParam<string>(NextSceneParamKey.MyPageBackScene, true);
				if (string.IsNullOrEmpty(sceneName))
				{
					sceneName = "Title";
				}
			}
			SceneChange(sceneName);
		}
		//--------------------------------------
		
		//--------------------------------------
		// Asset Bundle All File Download
		//--------------------------------------
		private void OnAssetBundleAllReDownload()
		{
			var popup = PopupUtil.CreatePopup<SimpleTwoButtonPopup>(true, true);
			popup.Title = Localization.Get("asset_bundle_all_download_start2_title");
			popup.Body = Localization.Get("asset_bundle_all_download_start2_body");
			// Confirming with the left button deletes every stored file before downloading again.
			popup.OnLeftButtonCloseFinish = () => 
			{
				AssetBundleAllDownload(true);
			};
		}
		private void OnAssetBundleAllDownload()
		{
			var popup = PopupUtil.CreatePopup<SimpleTwoButtonPopup>(true, true);
			popup.Title = Localization.Get("asset_bundle_all_download_start_title");
			popup.Body = Localization.Get("asset_bundle_all_download_start_body");
			popup.OnLeftButtonCloseFinish = () => 
			{
				AssetBundleAllDownload(false);
			};
		}
		
		// ダウンロード中止
		private void OnAssetBundleAllDownloadCancel(SimpleButton btn)
		{
			Shanghai.ResourceManager.CancelDonwloadAllFiles( true );
			progress.Deactivate();
		}
		
		private void AssetBundleAllDownload(bool deleteFile)
		{
			// If deletion fails, a failure popup is shown and no download starts.
			if (deleteFile)
			{
				// 削除に失敗したら、削除失敗のポップアップ出す
				if ( Shanghai.ResourceManager.DeleteAllFile() )
				{
					AssetBundleAllDownloadStart();
				}
				else
				{
					var popup = PopupUtil.CreatePopup<SimplePopup>(true, true);
					popup.Title = Localization.Get("asset_bundle_all_download_delete_failure_title");
					popup.Body = Localization.Get("asset_bundle_all_download_delete_failure_body");
				}
			}
			else
			{
				AssetBundleAllDownloadStart();
			}
		}
		
		private void AssetBundleAllDownloadStart()
		{
			// DLする
			// DLに失敗したら、DL失敗のポップアップ出す
			Shanghai.ResourceManager.DownloadAllFiles(
				() =>
				{
					AssetBundleAllDownloadSuccess();
				},
				() =>
				{
					AssetBundleAllDownloadFailure();
				},
				false );
			
			// プログレスの表示
			if (Shanghai.ResourceManager.isDownloading)
			{
				// Progress is shown only when a download is actually running after the call; the
				// queue length taken here is the baseline for all three progress callbacks.
				assetBundleStartQueue = Shanghai.FileDownLoader.QueueLength;
				assetBundleOneValue = 1f / (assetBundleStartQueue + 1f);
				
				progress.onAllProgress = CalcAssetBundleDownloadAllProgressValue;
				progress.onCurrentFileProgress = CalcAssetBundleDownloadCurrentFileValue;
				progress.onFileProgress = CalcAssetBundleDownloadFileValue;
				progress.cancelButton.onClick = OnAssetBundleAllDownloadCancel;
				progress.Activate();
			}
		}
		
		private void AssetBundleAllDownloadSuccess()
		{
			// プログレスの非表示
			// Success
			progress.Deactivate();
			var popup = PopupUtil.CreatePopup<SimplePopup>(true, true);
			popup.Title = Localization.Get("asset_bundle_all_download_success_title");
			popup.Body = Localization.Get("asset_bundle_all_download_success_body");
		}
		
		private void AssetBundleAllDownloadFailure()
		{
			// プログレスの非表示
			// Failure
			progress.Deactivate();
			var popup = PopupUtil.CreatePopup<SimplePopup>(true, true);
			popup.Title = Localization.Get("asset_bundle_all_download_failure_title");
			popup.Body = Localization.Get("asset_bundle_all_download_failure_body");
		}
		
		
		/// <summary>
		/// Completed files plus the current file's fraction, each worth assetBundleOneValue. For
		/// example a starting queue of 9 gives 0.1 per file; with 6 left and the current file at
		/// 0.5, v = 0.1 * 3 + 0.5 * 0.1 = 0.35. With no starting queue it reports 1.
		/// </summary>
		private float CalcAssetBundleDownloadAllProgressValue()
		{
			if (assetBundleStartQueue > 0)
			{
				float v = assetBundleOneValue * (assetBundleStartQueue - Shanghai.FileDownLoader.QueueLength);
				v += Shanghai.FileDownLoader.currentProgress * assetBundleOneValue;
				v = Mathf.Clamp01( v );
				
				return v;
			}
			
			return 1f;
		}
		
		private float CalcAssetBundleDownloadCurrentFileValue()
		{
			return Shanghai.FileDownLoader.currentProgress;
		}
		
		/// <summary>
		/// Shows finished files over starting queue + 1, so the example above reads "3 / 10"; empty
		/// when there was no queue.
		/// </summary>
		private string CalcAssetBundleDownloadFileValue()
		{
			if (assetBundleStartQueue > 0)
			{
				int s = (assetBundleStartQueue - Shanghai.FileDownLoader.QueueLength);
				int e = (assetBundleStartQueue + 1);
				return string.Format("{0} / {1}", s, e);
			}
			return string.Empty;
		}
		//--------------------------------------


		//--------------------------------------
		// Clear State Data Delete
		//--------------------------------------
		private void UpdateDeleteClearInfoButton()
		{
			if (deleteClearInfoButton != null)
			{
				ShanghaiStatus status = UserDataUtil.GetShanghaiStatus();
				
				// The delete option unlocks from area 2 on, or in area 1 from stage 105.
				if (status.MaxArea >= 2 || (status.MaxArea == 1 && status.MaxStage >= 105))
				{
					deleteClearInfoButton.onClick = OpenStageDataDeletePopup;
				}
				else
				{
					// 通常状態でdisableを使用してしまうとpadとの互換性でハマりポイントが出来るので通常時とAlpha値を変えている
					Color enableColor = new Color(deleteClearInfoButton.disableColor.r, deleteClearInfoButton.disableColor.g, deleteClearInfoButton.disableColor.b, deleteClearInfoButton.disableColor.a);
					deleteClearInfoButton.baseColor = enableColor;
					// Hover darkens the disabled-looking color to half its RGB while keeping its
					// alpha.
					deleteClearInfoButton.onHoverColor = new Color(enableColor.r * 0.5f, enableColor.g * 0.5f, enableColor.b * 0.5f, enableColor.a);
					deleteClearInfoButton.ChangeEnable(false, false);
					// The collider stays on so a tap still reaches OpenStageDataNoDeletePopup and
					// explains why deletion is unavailable.
					deleteClearInfoButton.col.enabled = true;
					deleteClearInfoButton.onClick = OpenStageDataNoDeletePopup;
				}
				
				// Runs after either branch, so on a friend page the button takes no taps at all.
				if (isFriendPage)
				{
					// フレンドページではボタン死亡
					deleteClearInfoButton.col.enabled = false;
				}
			}
		}

		private void OpenStageDataNoDeletePopup(SimpleButton btn)
		{
			var popup = PopupUtil.CreatePopup<SimplePopup>(true, true);
			popup.Title = Localization.Get("stage_data_delete_title");
			popup.Body = Localization.Get("stage_data_no_delete_body");
		}

		private void OpenStageDataDeletePopup(SimpleButton btn)
		{
			// The inquiry code is fetched first; the popup gets it together with a reference back
			// to this scene manager.
			CommunicationUtil.SendUserInquirycodeUseCallback(
				() =>
				{
					var popup = PopupUtil.CreatePopup<StageDataDeletePopup>(true, true);
					popup.sceneManager = this;
					popup.Init( CommonManager.GetInstance().UserInquiryCode );
				}
			);
		}
		//--------------------------------------
		//--------------------------------------
		// Other
		//--------------------------------------
		private void OnOtherButton()
		{
			OtherFeaturesPopup popup = PopupUtil.CreatePopup<OtherFeaturesPopup>(true, true);
			// The "mypage" argument tells the shared popup which scene opened it.
			popup.Init("mypage");
		}
		//--------------------------------------
	}
}
