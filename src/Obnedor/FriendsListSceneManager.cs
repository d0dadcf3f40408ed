/*
 * Runs the friends list screen, from loading friend data to removing, greeting, inviting friends
 * and buying extra friend slots. Start loads FriendInfo through dataManager when it is missing and
 * then calls Init, or leaves the scene if the load fails. Each user action opens a chain of
 * popups, and their close callbacks send the request. On success the list view, greeting button,
 * slot buttons and count label are refreshed. removeUser carries the removal target from the
 * confirm popup through the send, success, failure and retry handlers. newMemberId carries an
 * invited member's id until the registration-finish callback adds it to the list.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Obnedor
{
    public class FriendsListSceneManager : MyPageSceneManagerBase
    {
        public FriendsListSceneManager()
        {
        }
    
        [SerializeField]
        private FriendUserListView m_friendUserListView;

        // 挨拶するボタン
        [SerializeField]
        private SimpleButton m_greetingButton;
        // オートあいさつ
        [SerializeField]
        private SwitchButton m_autoGreetingSwitch;
    
        // フレンド枠増加ボタン(上部)
        [SerializeField]
        private SimpleButton m_friendSlotIncreaceButtonTop;
        // フレンド枠増加ボタン(上部)のテキスト
        [SerializeField]
        private UILabel m_friendSlotIncreaceLabel;
        // フレンド枠増加ボタン
        [SerializeField]
        private SimpleButton m_friendSlotIncreaceButton;
    
        // フレンド数
        [SerializeField]
        private UILabel m_friendCountLabel;
    
        /// <summary>
        /// fi and ss read through dataManager on every access, so values that dataManager replaces
        /// are seen the next time they are read.
        /// </summary>
        private FriendInfo fi
        {
            get{ return dataManager.FriendInfo;}
        }
    
        private ShanghaiStatus ss
        {
            get{ return dataManager.ShStatus;}
        }
    
        // フレンド枠増加可能回数
        private int friendSlotIncreaceCount
        {
            // Remaining slot purchases. For example, with friend_slot_buy_max 5 and
            // friend_slot_buy 2, this is 3. At zero, both slot buttons are disabled and
            // OnFriendSlotIncreace returns early.
            get{ return fi.friend_slot_buy_max - fi.friend_slot_buy;}
        }
    
        // 現在の保有クリスタル数
        private int currentCrystal
        {
            // The balance is read again on every access, so the crystal check at button time uses
            // the current value.
            get{ return ss.CrystalCnt; }
        }
    
        // フレンド登録した新規ユーザのID
        private int newMemberId = -1;
    
        // 削除対象ユーザ
        private FriendList.FriendUserData removeUser;
    
            
        [SerializeField]
        bool debug_preload = true;
    
        
        /// <summary>
        /// Start is a coroutine only in its signature. It ends in its first frame, after starting
        /// either the fetch or Init.
        /// </summary>
        private IEnumerator Start()
        {
            this.PlayBGM();
        
            // switchのコールバック設定
            m_autoGreetingSwitch.Callback = ChangeAutoGreeting;
        
            // FriendInfoが取れてたら即初期化
            if(dataManager.FriendInfo == null)
            {
                // 引っ張ってきてからInit
                dataManager.UpdateAllFriendInfo(
                    () => Init()
                    ,(MFResponseCode code) =>
                    {
                        DeviceConsole.Log("-SH-:UpdateAllFriendInfo Failed:"+ code);
                        // If the fetch fails, Init never runs, and the screen leaves for the scene
                        // chosen by OnBackScene.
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
    
        // 初期化
        private void Init()
        {
            m_friendUserListView.Init();
        
            // Init passes false as the animation flag for the initial button states. The
            // slot-purchase success path passes true when it refreshes them.
            m_greetingButton.ChangeEnable( this.IsPossibleGreeting(), false );
            this.UpdateAddFriendSlotButton(false);
            this.UpdateFriendCount();
        
            // The fade-in starts only after every widget has been set, so the screen appears
            // already filled in.
            StartCoroutine(FadeIn());
        }
        private void UpdateAddFriendSlotButton(bool animation = true){
            bool enable = friendSlotIncreaceCount > 0;
            m_friendSlotIncreaceButton.ChangeEnable(enable,animation);
            m_friendSlotIncreaceButtonTop.ChangeEnable(enable,animation);
            // The label shows friend_slot_max over friend_slot_max minus friend_slot_buy plus
            // friend_slot_buy_max. With 30 slots, 2 bought and 5 allowed, it reads "30/33".
            m_friendSlotIncreaceLabel.text = string.Format("{0}/{1}",fi.friend_slot_max,fi.friend_slot_max-fi.friend_slot_buy+fi.friend_slot_buy_max);
        }
    
        // フレンド数の更新
        private void UpdateFriendCount(){
            // The localized format receives two arguments: the number of entries in
            // FriendList.list and friend_slot_max.
            m_friendCountLabel.text = string.Format(Localization.Get("friend_list_friend_count") , dataManager.FriendList.list.Count , fi.friend_slot_max);
        }
    
    
        // -------------------------------
        // カラムのフッターメニュー
        // -------------------------------
        // 詳細ボタン
        public void OnFriendUserInfoColumnDetailButton(FriendUserInfoColumn column)
        {
            var memberId = column.GetMemberId();
        
            var user = dataManager.FriendList.GetUserData(memberId);
            // MyPageサーチモードに入る
            MyPageSceneManager.SetUserData(user);
            SceneChange("MyPage");
        
        }
    
        // 解除ボタン
        public void OnFriendUserInfoColumnReleaseButton(FriendUserInfoColumn column)
        {
            // 対象のユーザを保存しておく
            removeUser = (dataManager.FriendList.GetUserData(column.GetMemberId()));
            // removeUser is stored in a field because the later popup callbacks read it after this
            // method returns. If the lookup returns null, only a log is written and no popup
            // opens.
            if(removeUser == null)
            {
                DeviceConsole.Log("Error:" + column.GetMemberId());
                return;
            }
        
            var popup = PopupUtil.CreatePopup<SimpleTwoButtonPopup>();
            popup.Title = Localization.Get("mypage_friends_remove_popup_title");
            popup.Body = string.Format(Localization.Get("mypage_friends_remove_popup_body") , UserDataUtil.NormalizeNickname(removeUser.nickname));
            // The removal request is sent only when the left button closes the popup.
            popup.OnLeftButtonCloseFinish = () => SendFriendList();
        }
    
        // フレンドリスト更新
        private void SendFriendList()
        {
            var send = new Dictionary<string,object>();
            send.Add("id", removeUser.member);
            send.Add("status", -1);// 解除は-1を送信
        
            // Code "4216" gets the popup whose close resends the same removal, and there is no
            // limit on these retries. "4215" and every other code get the plain failure popup.
            dataManager.SendFriendList("set", CommunicationUtil.CreateParam(send), ()=>
                                       {
                ShowFriendRemoveSuccessPopup();
            }, (MFResponseCode code)=>
                                       {
                if(code == "4215")
                {
                    ShowFriendRemoveFailedPopup();
                }
                else if(code == "4216")
                {
                    // 削除に失敗した
                    ShowFriendRemoveFailedPopupRetry();
                }
                else
                {
                    ShowFriendRemoveFailedPopup();
                }
            }
            );
        }
    
        // フレンド解除成功
        private void ShowFriendRemoveSuccessPopup()
        {
            var popup = PopupUtil.CreatePopup<SimplePopup>();
            popup.Title = Localization.Get("mypage_friends_remove_popup2_title");
            popup.Body = string.Format(Localization.Get("mypage_friends_remove_popup2_body") , UserDataUtil.NormalizeNickname(removeUser.nickname));
        
            // The list view, count and greeting button are refreshed only after the success popup
            // closes. The greeting button is re-evaluated because greeting needs at least one
            // remaining friend.
            popup.OnCloseFinish = () => {
                m_friendUserListView.RemoveFriend(removeUser.member);
                this.m_greetingButton.ChangeEnable(this.IsPossibleGreeting());
                this.UpdateFriendCount();
            };
        }
    
    
        // フレンド削除失敗
        private void ShowFriendRemoveFailedPopup()
        {
            var popup = PopupUtil.CreatePopup<SimplePopup>();
            popup.Title = Localization.Get("mypage_friends_remove_popup3_title");
            popup.Body =  string.Format(Localization.Get("mypage_friends_remove_popup3_body") , UserDataUtil.NormalizeNickname(removeUser.nickname));
        }
        /// <summary>
        /// This shows the same text as the plain failure popup, but closing it calls SendFriendList
        /// again with the same removeUser.
        /// </summary>
        private void ShowFriendRemoveFailedPopupRetry()
        {
            var popup = PopupUtil.CreatePopup<SimplePopup>();
            popup.Title = Localization.Get("mypage_friends_remove_popup3_title");
            popup.Body =  string.Format(Localization.Get("mypage_friends_remove_popup3_body") , UserDataUtil.NormalizeNickname(removeUser.nickname));
        
            popup.OnCloseFinish = () =>
            {
                SendFriendList();
            };
        }
    
    
        // -------------------------------
        // あいさつ
        // -------------------------------
        private void OnGreeting()
        {
            // When greeting is not possible, only an information popup is shown and no request is
            // made.
            if (this.IsPossibleGreeting() == true)
            {
                // ポップアップを生成する
                var popup = PopupUtil.CreatePopup<SimpleTwoButtonPopup>();
            
                // 説明文を追加する
                popup.Title = Localization.Get("mypage_greeting_popup_title");
                popup.Body = Localization.Get("mypage_greeting_popup_body");
            
                // OKを押した場合の処理
                popup.OnLeftButtonCloseFinish = () => SendFriendGreeting();
            }
            else
            {
                // ポップアップを生成する
                var popup = PopupUtil.CreatePopup<SimplePopup>();
            
                // 説明文を追加する
                popup.Title = Localization.Get("mypage_greeting_popup2_title");
                popup.Body = Localization.Get("mypage_greeting_popup2_body");
            }
        }
    
        // あいさつ送信
        private void SendFriendGreeting()
        {
            // 通信中開始
            Indicator.Show();
            // 通信一定時間経過
            Indicator.SetCallback(() => {
                // If the request runs long, the Indicator callback opens a timeout popup whose
                // action starts SendFriendGreeting again from the beginning.
                Indicator.OpenTimeOutPopup(true,()=>this.SendFriendGreeting());
            });
            CommunicationUtil.FriendGreeting((MFRequestData result) =>
                                             {
                // ArgumentException from the FriendInfo constructor marks a rejected response.
                // "4401" and the four listed codes get non-retrying popups with their own texts.
                // Other codes that throw ArgumentException show nothing, and any other exception
                // type gets a retrying popup.
                try
                {
                    // 成功の場合
                    var friend = new FriendInfo(result);
                    // The new FriendInfo is stored before the success popup opens.
                    dataManager.SetNewFriendInfo(friend);
                    // ポップアップを表示する
                    this.ShowGreetingSuccessPopup();
                }
                catch (ArgumentException exception) {
                    DeviceConsole.Log("-SH-:Exception " + exception);
                    if (result.responseCode == "4401") {
                        // 他回線で変更された場合はエラーポップアップ
                        PopupUtil.CommunicationError(result,false,body:Localization.Get("greeting_exception_4401"));
                        

                    } else if (result.responseCode == "4209"	||
                               result.responseCode == "4502"	||
                               result.responseCode == "4501"	||
                               result.responseCode == "4590") {
                        // エラーポップアップを表示する
                        PopupUtil.CommunicationError(result,false,body:Localization.Get("greeting_exception_4501"));
                        
                    }
                } catch {	
                    // 通信のリトライ.「通信失敗」特に制限なし
                    PopupUtil.CommunicationError(result,true,()=>SendFriendGreeting());
                }
                // Stop runs after every branch above, including after a retry popup has been
                // opened.
                Indicator.Stop();
            });
        }
    
        // 挨拶成功ポップアップを表示する
        private void ShowGreetingSuccessPopup()
        {
            // NewList is set as soon as the greeting succeeds, before the popup is shown.
            dataManager.ShStatus.NewList = true;
            // ポップアップを生成する
            var popup = PopupUtil.CreatePopup<SimplePopup>();
            // 説明文を追加する
            popup.Title = Localization.Get("mypage_greeting_popup3_title");
            popup.Body = Localization.Get("mypage_greeting_popup3_body");

        
            // 挨拶ボタンの表示状態を交換する
            popup.OnCloseFinish = () => m_greetingButton.ChangeEnable(false);
        }
    
        // -------------------------------
        // フレンド枠増加
        // -------------------------------
        private void OnFriendSlotIncreace()
        {
            // With no purchases left, this returns without any UI. That also ends the loop from
            // the shop popup back to here.
            if( friendSlotIncreaceCount == 0)
            {
                return;
            }
            // ポップアップを生成する
            var popup = PopupUtil.CreatePopup<FriendSlotIncreacePopup>();
            // 説明文を追加する
            popup.Init(currentCrystal);
        
            popup.OnLeftButtonCloseFinish = () => {
                // 3 crystals is the price, and SendMainStatus sends the same 3 as
                // crystal_decrease. The balance is checked when the button closes the popup, not
                // when the popup opened.
                if(this.currentCrystal >= 3) {
                    // クリスタルが足りてる場合
                    this.ShowFriendSlotIncreaceConfirm();
                }else {
                    // クリスタルが足りてない場合
                    this.ShowFriendSlotIncreaceLackCrystal();
                }
            };
        }
        private void ShowFriendSlotIncreaceConfirm()
        {
            var popup = PopupUtil.CreatePopup<FriendSlotIncreaceConfirmPopup>();
            // 説明文を追加する
            popup.Init(currentCrystal);
        
        
            // The purchase is sent only from the confirm popup's left button.
            popup.OnLeftButtonCloseFinish =() => this.SendFriendInfo_FriendSlotIncreace();
        }
        private void SendFriendInfo_FriendSlotIncreace()
        {
            // There are two steps in order. First SendFriendInfo "set_slot" runs, then a
            // MainStatus request that deducts 3 crystals. The success popup needs both steps to
            // succeed. The failure popup follows a failed set_slot, or a "4119" response to the
            // status request.
            dataManager.SendFriendInfo("set_slot",()=>
                                       {
                this.SendMainStatus(()=>
                                    {
                    this.ShowFriendSlotIncreaceSuccess();
                },()=>
                                    {
                    this.ShowFriendSlotIncreaceFailed();
                });
            },(MFResponseCode code) =>
                                       {
                DeviceConsole.Log("FriendSlotIncreace Failed:"+ code);
                this.ShowFriendSlotIncreaceFailed();
            });
        }
        void ShowFriendSlotIncreaceSuccess()
        {
            var popup = PopupUtil.CreatePopup<SimplePopup>();
            popup.Title = Localization.Get("friend_increace_popup_title");
            popup.Body = Localization.Get("friend_increace_popup_body_4");
        
            popup.OnCloseFinish = () => {
                // A purchase lowers friendSlotIncreaceCount, so the buttons may turn disabled here
                // after the last allowed purchase.
                this.UpdateAddFriendSlotButton(true);
                this.UpdateFriendCount();
            };
        }
    
        private void ShowFriendSlotIncreaceFailed()
        {
            // ポップアップを生成する
            var popup = PopupUtil.CreatePopup<SimplePopup>();
        
            // 説明文を追加する
            popup.Title = Localization.Get("friend_increace_popup_title");
            popup.Body = Localization.Get("friend_increace_popup_body_6");
        }

        private void ShowFriendSlotIncreaceLackCrystal()
        {
            // ポップアップを生成する
            var popup = PopupUtil.CreatePopup<FriendSlotIncreaceLackCrystalPopup>();
            // 説明文を追加する
            popup.Init(currentCrystal);
        
            // The left button leads to the shop. Closing the shop re-enters OnFriendSlotIncreace,
            // so the purchase can be tried again with the new balance.
            popup.OnLeftButtonCloseFinish =() => this.ShowShopPopupFriendSlotIncreaceLackCrystal();

        }
        private void ShowShopPopupFriendSlotIncreaceLackCrystal()
        {
            // ポップアップを登録する
            var popup = PopupUtil.CreatePopup<ShopPopup>();
            popup.IsSameClose = true;
            // Whatever happens in the shop, closing it restarts the slot flow from its first
            // popup.
            popup.OnCloseFinish= () =>{
                // フレンド枠増加確認ポップアップを表示する
                this.OnFriendSlotIncreace();
            };
        }
    
        // -------------------------------
        // 今すぐフレンド申請
        // -------------------------------
        private void OnFriendInvite()
        {
            // Inviting is allowed only while FriendsCount is below friend_slot_max.
            if (this.IsPossibleFriendInvite())
            {
                // ポップアップを生成する
                var popup = PopupUtil.CreatePopup<FriendRegistPopup>();
            
                // 初期化を行う
                popup.Init();
            
                // 最新の参加者IDを取る
                popup.OnNewMemberResultMemberId = (int result) => newMemberId = result;
            
                // 終了時の処理を行う
                popup.OnNewMemberRegistFinish = () => {
                    // This relies on OnNewMemberResultMemberId having fired first. Until then,
                    // newMemberId still holds its initial -1.
                    m_friendUserListView.AddFriend(newMemberId);
                    this.m_greetingButton.ChangeEnable(this.IsPossibleGreeting());
                    this.UpdateFriendCount();
                };
            }
            else
            {
                // ポップアップを生成する
                var popup = PopupUtil.CreatePopup<SimplePopup>();
            
                // 説明文を追加する(除外決定)
                popup.Title = Localization.Get("mypage_friends_invite_popup_title");
                popup.Body = Localization.Get("friend_increace_popup_body_7");
            
                // If purchases remain, closing this popup opens the slot-purchase flow. If none
                // remain, it just closes.
                if (this.friendSlotIncreaceCount != 0)
                {
                    // フレンド枠にスペースがあるが現在のフレンド枠数一杯までフレンドが増えている場合
                    // 終了時の処理を行う(除外決定)
                    popup.OnCloseFinish = () => this.OnFriendSlotIncreace();
                }
            }
        }
    
        // -------------------------------
        // オートあいさつ
        // -------------------------------
        private void ChangeAutoGreeting(bool enable)
        {
            var popup = PopupUtil.CreatePopup<SimplePopup>();
            popup.Title = Localization.Get("auto_greeting_popup_title");
            // Turning the switch on sends one immediate greeting after the popup closes, and only
            // if greeting is possible right now. Turning it off shows the message and sends no
            // request.
            if(enable)
            {
                // ポップアップを生成する
                popup.Body = Localization.Get("auto_greeting_popup_body_enable");
            
                // ポップアップが閉じるときに挨拶を開始
                if(this.IsPossibleGreeting())
                {
                    popup.OnCloseFinish = () =>
                    {
                        this.SendFriendGreeting();
                    };
                }
            }
            else
            {
                // ポップアップを生成する
                popup.Body = Localization.Get("auto_greeting_popup_body_disable");
            }
        }
        
        private void OnBackScene()
        {
            var returnScene = commonManager.GetNextSceneParam<string>(NextSceneParamKey.FriendListBackScene);
            if(string.IsNullOrEmpty(returnScene)){
                // 指定がない場合は「マイページ」に遷移する
                returnScene = "MyPage";
            }
            // A null or empty stored scene name falls back to "MyPage" before the change.
            SceneChange(returnScene);
            
        }
	
        /// <summary>
        /// 挨拶できるかを調べる
        /// </summary>
        private bool IsPossibleGreeting()
        {
            // With no friends, greeting is refused regardless of date. Otherwise UserDataUtil
            // decides from greetingDate and the current time.
            if (dataManager.FriendList.list.Count == 0) {
                return false;
            }
            
            return UserDataUtil.IsPossibleGreeting(dataManager.FriendInfo.greetingDate , commonManager.watch.Now);
        }
    
        /// <summary>
        /// 今すぐフレンドリストに追加できるか
        /// </summary>
        private bool IsPossibleFriendInvite()
        {
            // Equality already counts as full. For example, 30 friends with 30 slots blocks the
            // invite.
            if (dataManager.FriendList.FriendsCount >= dataManager.FriendInfo.friend_slot_max) {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Both callbacks are optional. The response is parsed into MainStatus and copied into the
        /// status from UserDataUtil before successCallback runs.
        /// </summary>
        private void SendMainStatus(Action successCallback = null,Action failedCallback = null)
        {
            var param = new Dictionary<string,object>(){
                {"crystal_decrease",3}
            };
        
            CommunicationUtil.MainStatus((MFRequestData result) =>
                                         {
                try
                {
                    var status = new MainStatus(result);
                    var shSt = UserDataUtil.GetShanghaiStatus();
                    shSt.SetMainStatus(status);
                
                    if(successCallback != null)
                    {
                        successCallback();
                    }
                }
                catch (ArgumentException exception) {
                    DeviceConsole.Log("-SH-:Exception " + exception);
                    // クリスタル不足で落ちた場合
                    try{
                        // Only "4119" ends the attempt, and failedCallback runs when its popup
                        // acts. Any other code, or an exception while checking the code, offers a
                        // retry that resends the same crystal_decrease with the same callbacks.
                        if(result.responseCode == "4119")
                        {
                            PopupUtil.CommunicationError(result,false,()=>{
                                if(failedCallback != null)
                                {
                                    failedCallback();
                                }
                            });
                            
                        }else{
                            PopupUtil.CommunicationError(result,true,()=>SendMainStatus(successCallback, failedCallback));
                        }
                        
                    
                    }catch{
                        PopupUtil.CommunicationError(result,true,()=>SendMainStatus(successCallback, failedCallback));
                    }
                } catch(Exception exception) {
                    // Any exception that is not an ArgumentException, including one thrown by
                    // successCallback, also leads to a retrying popup.
                    PopupUtil.CommunicationError(result,true,()=>SendMainStatus(successCallback, failedCallback));
                    DeviceConsole.Log("-SH-:Exception " + exception);
                }
                // The indicator stops after every branch, whether the result was success, a popup
                // or a retry offer.
                Indicator.Stop();
            },CommunicationUtil.CreateParam(param));
        }
    }
}
