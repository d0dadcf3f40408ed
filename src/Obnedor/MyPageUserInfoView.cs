/*
 * Shows a user's nickname, level, farthest area and farthest stage from a FriendUserData, and lets
 * the nickname be changed. Init accepts a null user and falls back to zero values. After a rename
 * is confirmed by a message popup, the new nickname is copied from the data manager's status into
 * the user data and the label.
 */
using UnityEngine;

namespace Obnedor
{
public class MyPageUserInfoView : MonoBehaviour
{
    [SerializeField]
    UILabel nickNameLabel;
    [SerializeField]
    LevelView2 levelView;

    [SerializeField]
    UILabel areaNameLabel;
    [SerializeField]
    UISprite areaSprite;
    [SerializeField]
    UILabel stageNoLabel;

#region Property
    private DataManager _dataManager = null;
    /// <summary>
    /// Looked up on first use and cached.
    /// </summary>
    private DataManager dataManager {
        get {
            if( _dataManager == null )
            {
                _dataManager = CommonManager.GetInstance().GetOptionManager<DataManager>();
            }
            return _dataManager;
        }
    }

    private FriendList.FriendUserData userData = null;

    int LevelPoint {
        get { return userData != null ? userData.ex_point : 0; }
    }
#endregion

    public void Init(FriendList.FriendUserData userData)
    {
        this.userData = userData;

        // ニックネーム
        nickNameLabel.text = GetNickname();

        // レベル
        levelView.Init();
        // Sets the level point and then skips the animation to it, so the view shows the final
        // level at once.
        levelView.SetLevelPoint( LevelPoint );
        levelView.SkipAnim( LevelPoint );

        // 最遠エリア名
        SELECTED_AREA area = UserDataUtil.GetSelectedArea( userData != null ? userData.max_area : 0 );
        // A null user is treated as area 0.
        areaNameLabel.text = StageDataUtil.GetAreaName( area );
        areaSprite.spriteName = StageDataUtil.GetConstellationSpriteName( area );

        // 最遠ステージ
        int maxStageId = userData != null ? Mathf.Max( 1, userData.max_stage ) : 0;
        // For a known user the stage is at least 1, so max_stage 0 shows 1. With no user it shows
        // 0.
        stageNoLabel.text = maxStageId.ToString();
    }

    private string GetNickname() {
        string nickname = null;
        if ( userData != null ) {
            nickname = userData.nickname;
        }
        // With no user, null is passed to NormalizeNickname.
        return UserDataUtil.NormalizeNickname( nickname );
    }

#region OnClick

    /// <summary>
    /// ニックネーム変更
    /// </summary>
    public void OnNicknameRename()
    {
        NicknameInputPopup popup = PopupUtil.CreatePopup<NicknameInputPopup>(true, true);
        popup.Init(GetNickname());
        popup.OnChangedFinish = () =>
        {
            SimplePopup messagePopup = PopupUtil.CreatePopup<SimplePopup>(true, true);
            messagePopup.Title = Localization.Get("mypage_nickname_change_finish_title");
            messagePopup.Body = Localization.Get("mypage_nickname_change_finish");
            messagePopup.OnCloseFinish = () =>
            {
                // Runs after the finish message closes and copies the nickname that the data
                // manager's status now holds.
                userData.nickname = dataManager.ShStatus.Nickname;
                nickNameLabel.text = userData.nickname;
            };
        };
    }
#endregion
}
}
