/*
 * Drives the invite screen, where the player sees their own invite code, sends someone else's
 * code, and sees the users they have invited. Start caches the status, shows the player's code,
 * and builds the invited list only once friend info is loaded. Each edit to the input is
 * reformatted, and the decide button is enabled only at exactly 11 characters. A send that
 * succeeds opens a completion popup; closing it reloads the invite list from the server and
 * appends the new member to the list view. Tapping a row opens either an already-registered popup
 * or a confirm popup followed by a finish popup, and the finish popup marks the row as registered.
 */
using UnityEngine;

namespace Obnedor
{
	/// <summary>
	/// 招待ページのシーンマネージャー.
	/// </summary>
	public class InviteSceneManager : MyPageSceneManagerBase
	{
		[SerializeField]
		private UILabel m_myInviteCodeLabel = null;

		[SerializeField]
		private UIInput m_inviteCodeInput = null;
		[SerializeField]
		private SimpleButton m_inviteButton = null;
		
		[SerializeField]
		private InviteUserListView m_inviteUserListView = null;

		/// <summary>
		/// Filled in Start and read there for the player's own invite code.
		/// </summary>
		private ShanghaiStatus m_shanghaiStatus = null;


		void Start(){
			m_shanghaiStatus = UserDataUtil.GetShanghaiStatus();

			m_myInviteCodeLabel.text = m_shanghaiStatus.InviteCode;

			// The button starts disabled. Only OnInviteCodeInputChange turns it on, and only when
			// the input is exactly 11 characters long.
			m_inviteButton.ChangeEnable(false, true);

			// Friend info may not be loaded yet; the invited list is shown only after it arrives,
			// and on failure the screen goes back as its back button does.
			if(dataManager.FriendInfo == null){
				// The first delegate runs on success and the second on failure, with the response
				// code.
				dataManager.UpdateAllFriendInfo(delegate {
					ShowInvitedList();
				},delegate(MFResponseCode code){
					DeviceConsole.Log("-SH-:UpdateAllFriendInfo Failded:" + code.ToString());
					OnBackScene();
				});
			}else{
				ShowInvitedList();
			}

		}



		// Update is called once per frame
		void Update () {
	
		}

		/// <summary>
		/// 招待コードをサーバーに送信
		/// </summary>
		public void OnDecideInviteCode(){
			//送信
			Debug.Log("OnDecideInviteCode():" + m_inviteCodeInput.value);

			//ハイフンなしで１１桁の場合、送信
			if(m_inviteCodeInput.value.Length == 11){
				// This length test repeats the button's enable rule, so a decide call made with
				// shorter text sends nothing.
				SendMainInvite();
			}

		}

		/// <summary>
		/// 入力した招待コードをクリア
		/// </summary>
		public void OnClearInviteCode(){
			m_inviteCodeInput.value = string.Empty;
		}

		/// <summary>
		/// 招待コードの入力変更
		/// </summary>
		public void OnInviteCodeInputChange(){
			// The reformatted text is written back into the input before its length is measured,
			// so the 11-character test sees the formatted value.
			m_inviteCodeInput.value = SystemUtil.FairingInviteCode(m_inviteCodeInput.value);

			//１１桁入力されていたら決定ボタンを有効にする
			m_inviteButton.ChangeEnable(m_inviteCodeInput.value.Length == 11, true);

		}


		/// <summary>
		/// 入力されている招待コードを送信する
		/// </summary>
		private void SendMainInvite(){
			// On indicator time-out, the popup's retry calls this method again, which resends the
			// current input value.
			Indicator.Show();
			Indicator.SetCallback(delegate {
				Indicator.OpenTimeOutPopup(true, delegate() {
					SendMainInvite();
				});
			});

			// Turns on the communication debug flag only when this connection type is selected in
			// the debug tool.
			if(CommonManager.GetInstance().type == Renvotor.DebugTool.ConnectionType.InviteFriendInputPopup_SendMainInvite)
				CommunicationUtil.isDebug = true;

			// An ArgumentException thrown while building MainStatus from the result leads to error
			// handling based on the response code.
			CommunicationUtil.MainInvite(m_inviteCodeInput.value, delegate (MFRequestData result) {
				try {
					MainStatus status = new MainStatus(result);

	                OpenFriendInviteCodePopup(status);

					Indicator.Stop();
				} catch (System.ArgumentException exception) {
					DeviceConsole.Log("-SH-:Exception " + exception);
					try {
						// Codes 4121, 4122 and 4124 get an error popup with no retry, and the
						// input is cleared. Every other code gets a popup whose retry resends the
						// code.
						if (result.responseCode == "4121" || result.responseCode == "4122" || result.responseCode == "4124") {
							PopupUtil.CommunicationError(result, false, null, string.Empty);
							OnClearInviteCode();
						} else {
							PopupUtil.CommunicationError(result, true, delegate {
								SendMainInvite();
							}, string.Empty);
						}
					}catch(System.Exception e){
						// If reading the result inside the handler throws, it falls back to the
						// retry popup.
						PopupUtil.CommunicationError(result, true, delegate {
							SendMainInvite();
						}, string.Empty);

						DeviceConsole.Log("-SH-:Exception " + e);
					}
				} catch (System.Exception exception) {
					PopupUtil.CommunicationError(result, true, delegate() {
						SendMainInvite();
					}, string.Empty);
						
					DeviceConsole.Log("-SH-:Exception " + exception);
				}

				// Runs after whichever branch ran, so the indicator is stopped whether the send
				// succeeded or failed.
				Indicator.Stop();
			});
		}


		/// <summary>
		/// 相手が招待したら発生
		/// </summary>
		/// <param name="newUser">New user.</param>
		private void OpenFriendInviteCodePopup(MainStatus newUser){
			SimplePopup popup = PopupUtil.CreatePopup<SimplePopup>(true, true);

			popup.Title = Localization.Get("popup_invite_comp_title");
			popup.Body = Localization.Get("popup_invite_comp_body");

			// The member id is copied into a local before the close callback is built, and that
			// callback uses the copy.
			int member_id = newUser.Member;

			// The order matters here. The invite list must finish updating before AddNewInviteUser
			// looks the member up in it.
			popup.OnCloseFinish = delegate() {
				OnClearInviteCode();
				dataManager.UpdateInviteList(delegate {
					AddNewInviteUser(member_id);
				});
			};
		}


		/// <summary>
		/// 新規のユーザーを追加
		/// </summary>
		/// <param name="member_id">Member identifier.</param>
		private void AddNewInviteUser(int member_id){

			InviteList.InviteUserData userData = dataManager.InviteList.GetUserData(member_id);

			// If the refreshed list does not contain the member, the view is left unchanged.
			if(userData == null)
				return;

			m_inviteUserListView.AddNewUser(userData);
		}

		#region 招待リストのパネル表示



		/// <summary>
		/// 招待して登録完了しているユーザー一覧を表示する
		/// </summary>
		private void ShowInvitedList(){
			Debug.Log("ShowInvitedList()");

			// The view is built from both the invite list and the friend list, which is why Start
			// waits for friend info before calling this.
			m_inviteUserListView.Init(dataManager.InviteList, dataManager.FriendList);

			StartCoroutine(FadeIn());
		}


		/// <summary>
		/// 招待リスト行ボタン
		/// </summary>
		public void OnInviteUserInfoColumnButton(InviteUserInfoColumn column){
			// A null column is ignored. A registered row only shows information, while an
			// unregistered row starts the register popups.
			if(column != null){
				if(column.GetRegistrationStatus()){
					AlreadyFriendPopup(column);
				}else{
					RegistFriendPopup(column);
				}
			}
		}

		/// <summary>
		/// 選択したユーザーが既にフレンド登録済みの場合のポップアップ表示
		/// </summary>
		/// <param name="column">Column.</param>
		private void AlreadyFriendPopup(InviteUserInfoColumn column){

			// A null column puts an empty name into the message.
			string nickName = column != null ? column.GetNickName() : string.Empty;


			SimplePopup popup = PopupUtil.CreatePopup<SimplePopup>(true, true);
				
			popup.Title = Localization.Get("mypage_invite_regist_friend_popup_title");
			popup.Body = string.Format(Localization.Get("mypage_invite_regist_message_already"), nickName);


		}

		/// <summary>
		/// 友達登録ポップアップ表示
		/// </summary>
		/// <param name="column">Column.</param>
		private void RegistFriendPopup(InviteUserInfoColumn column){
			//フレンド登録ポップアップ表示

			string nickName = column != null ? column.GetNickName() : string.Empty;


			SimpleTwoButtonPopup popup = PopupUtil.CreatePopup<SimpleTwoButtonPopup>(true, true);
			
			popup.Title = Localization.Get("mypage_invite_regist_friend_popup_title");
			popup.Body = string.Format(Localization.Get("mypage_invite_regist_message"), nickName);

			// Only the left button leads on to the finish popup.
			popup.OnLeftButtonCloseFinish = delegate() {
				Debug.Log(string.Format("[{0}]{1}:登録",column.GetMemberId().ToString(), nickName));
				//登録完了ポップアップ表示
				RegistFriendFinishPopup(column);
			};
		}

		/// <summary>
		/// 友達登録完了ポップアップ表示
		/// </summary>
		/// <param name="column">Column.</param>
		private void RegistFriendFinishPopup(InviteUserInfoColumn column){
			//フレンド登録ポップアップ表示
			
			string nickName = column != null ? column.GetNickName() : string.Empty;

			
			SimplePopup popup = PopupUtil.CreatePopup<SimplePopup>(true, true);

			popup.Title = Localization.Get("mypage_invite_regist_friend_popup_title");
			popup.Body = string.Format(Localization.Get("mypage_invite_regist_message_finish_regist"), nickName);


			// The row is marked registered only when the finish popup closes, so later taps on
			// that row open AlreadyFriendPopup.
			if(column != null){
				popup.OnCloseFinish = delegate () {
					column.SetRegistrationStatus(true,true);
				};
			}
		}

		#endregion


		/// <summary>
		/// フレンド一覧ボタン
		/// </summary>
		private void OnFriendsList(){
			SceneChange("FriendsList", true, null);
		}

		/// <summary>
		/// 戻るボタン
		/// </summary>
		private void OnBackScene(){
			// Start also calls this when loading friend info fails.
			SceneChange("MyPage", true, null);
		}

	}

}
