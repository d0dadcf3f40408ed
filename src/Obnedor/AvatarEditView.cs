/*
 * Avatar editing screen. A row of type tabs filters a grid of item buttons built from the data
 * manager's icon item list. Tapping an item puts its id into a working equipment set, which drives
 * the avatar preview and the equipped markers. The working set is reloaded from FriendInfo on
 * Show, on reset and on base-character change, and only OnApply writes it back. Init must run once
 * first: it clones one button per item from a template column, focuses the starting tab and hides
 * the view without animation.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Obnedor
{
/// <summary>
/// アバター編集画面.
/// </summary>
public class AvatarEditView : UIBase {

    /// <summary>
    /// Gap in local units between grid cells, both across and down.
    /// </summary>
    [SerializeField]
    float	columnMargin			= 8.0f;
    [SerializeField]
    float	fadeDuration			= 0.2f;
    [SerializeField]
    float	itemFadeOutDuration		= 0.125f;
    [SerializeField]
    float	itemFadeInDuration		= 0.15f;
    /// <summary>
    /// Extra start delay added for each further item shown in the grid.
    /// </summary>
    [SerializeField]
    float	itemFadeInAddDuration	= 0.025f;
    /// <summary>
    /// Cap on that accumulated start delay.
    /// </summary>
    [SerializeField]
    float	itemFadeInMaxDuration	= 0.35f;

    DataManager		_dataManager;
    /// <summary>
    /// Looked up on first use and cached.
    /// </summary>
    protected DataManager dataManager {
        get {
            if( _dataManager == null ) {
                _dataManager = CommonManager.GetInstance().GetOptionManager<DataManager>();
            }
            return _dataManager;
        }
    }

    [SerializeField]
    private IconItemType				firstFocus;
    [SerializeField]
    private AvatarEditTabButton[]		tabButtons;
    private AvatarEditTabButton			tabFocusButton;
    [SerializeField]
    private AvatarEditItemButton		baseColumn;
    /// <summary>
    /// Keyed by item_id. Dictionary.Add throws on a duplicate key, so the icon item list must not
    /// repeat ids.
    /// </summary>
    public Dictionary<int, AvatarEditItemButton>		itemList =
            new Dictionary<int, AvatarEditItemButton>();
    [SerializeField]
    private UIScrollView			scrollView;
    [SerializeField]
    private UIScrollBar				scrollBar;

    [SerializeField]
    private UILabel					crystalLabel;

    private AvatarSprite			avatarSprite;
    /// <summary>
    /// Working copy of the equipment being edited. It stays separate from FriendInfo until OnApply.
    /// </summary>
    private AvatarItemData			currentEquipment = new AvatarItemData();

    [SerializeField]
    private UIBase[]				showUIs;
    [SerializeField]
    private UIBase[]				hideUIs;

    public bool isShow { get; private set; }
    //--------------------------------------------------------------------------

    /// <summary>
    /// 初期化.
    /// </summary>
    public void Init() {

        // スプライトを準備＆リスナー
        foreach (AvatarEditTabButton button in tabButtons ) {
            // Each tab's focus state is forced, so every tab matching firstFocus starts focused
            // and every other tab starts plain. If several tabs match, the last one becomes
            // tabFocusButton.
            button.Init();
            if ( button.itemType == firstFocus ) {
                button.SetFocus( true, true );
                tabFocusButton = button;
            }
            else {
                button.SetFocus( false, true );
            }
            button.onClick = OnTabButton;
        }

        List<IconItemList.IconItemData> baseList = new List<IconItemList.IconItemData>
            (dataManager.IconItemList.list);
        // Orders by type, then by item_id. For example, A(type 1, id 9) against B(type 1, id 2)
        // returns 9 - 2 = 7, so B comes first. Buttons are added to itemList in this order.
        baseList.Sort( (A, B) => {
            int at = (int)A.type;
            int bt = (int)B.type;
            if (at == bt ) {
                return A.item_id - B.item_id;
            }
            return at - bt;
        } );

        // 見繕った分を作成
        foreach (IconItemList.IconItemData item in baseList ) {
            AvatarEditItemButton btn = CreateItemButton(item);
            itemList.Add(item.item_id, btn);
        }
        // The template is hidden after cloning so it does not appear as an extra cell.
        baseColumn.Deactivate();

        // コラム初期化
        UpdateList( tabFocusButton.itemType, false );

        // 装備データ初期化
        currentEquipment.Set( dataManager.FriendInfo );

        // 無効化しておく
        tp.enabled = false;
        ta.enabled = false;
        // A non-animated Hide snaps the view to its tweens' start position with alpha 0 and sets
        // isShow to false.
        Hide(false);
    }


    /// <summary>
    /// Clones the template column and wires the clone to OnItemButton. Each clone starts unequipped
    /// and at alpha 0, and the next layout pass decides whether it is shown.
    /// </summary>
    private AvatarEditItemButton CreateItemButton( IconItemList.IconItemData data ) {
        AvatarEditItemButton button = baseColumn.gameObject.DuplicateGameObject<AvatarEditItemButton>();
        button.Init(data);
        button.SetEquipment(false);
        button.onClick = this.OnItemButton;
        button.Activate();
        button.alpha = 0.0f;
        return button;
    }

    /// <summary>
    /// コールバック
    /// </summary>
    private void OnTabButton( SimpleButton btn ) {

        // ボタン
        AvatarEditTabButton button = btn.GetComponent<AvatarEditTabButton>();
        // Ignores objects without a tab component and taps on the tab that is already focused, so
        // repeated taps do not restart the fade.
        if ( button == null || tabFocusButton == button ) return;

        // 前に押されてたボタンの解除
        tabFocusButton.SetFocus(false);

        tabFocusButton = button;

        // 自分のボタンを押す
        button.SetFocus(true);

        // スクロール内を変更
        UpdateList( tabFocusButton.itemType );
    }



    /// <summary>
    /// スクロールリストの再設定.
    /// </summary>
    private void UpdateList( IconItemType type, bool animation = true ) {

        // Every visible item fades out. The relayout starts from the completion callback of the
        // first visible item found, whose fade is started again with that callback attached. If
        // nothing is visible, the relayout starts at once.
        if ( animation ) {

            // フェードにかかる時間は調整してある
            AvatarEditItemButton oldestObject = null;
            foreach( AvatarEditItemButton item in itemList.Values ) {
                if ( item.gameObject.activeSelf ) {
                    if ( oldestObject == null ) {
                        oldestObject = item;
                    }
                    item.Fade( 0.0f, itemFadeOutDuration, 0, null );
                }
            }
            if ( oldestObject == null ) {
                _UpdateListShow( type );
            }
            else {
                oldestObject.Fade( 0.0f, itemFadeOutDuration, 0,
                        () => {
                            _UpdateListShow( type );
                        }
                    );
            }
        }
        else {
            // Items appear at full alpha immediately. Init uses this for the first layout.
            _UpdateListShow( type, false );
        }
    }



    /// <summary>
    /// Places the items of the given type in a three-column grid starting at the template's
    /// position; IconItemType.Null shows all items. For example, with a 100×120 cell and margin 8,
    /// the 4th item lands at (x0, y0 - 128) and the 5th at (x0 + 108, y0 - 128).
    /// </summary>
    private void _UpdateListShow( IconItemType type, bool animation = true ) {

        // 位置の初期設定
        Vector2 basePos = baseColumn.GetSize();
        // Starts at the template's position; the loop steps one column width after placing each
        // item.
        Vector3 topLeftPos = new Vector3( baseColumn.lpos.x,
                baseColumn.lpos.y,  baseColumn.lpos.z );

        // 作成していくが、見えないものは全非表示、見えるやつはちゃんと設定位置に持っていく
        Vector3 pos = new Vector3( topLeftPos.x, topLeftPos.y, topLeftPos.z );
        int columnCount = 0;
        float fadeDelay = 0.0f;

        foreach ( AvatarEditItemButton item in itemList.Values ) {

            if ( type == IconItemType.Null || type == item.data.type ) {

                // 表示状態
                item.lpos = pos;
                item.Activate();

                // 表示フェード
                if ( animation ) {
                    item.alpha = 0.0f;
                    item.Fade( 0.0f, 1.0f, itemFadeInDuration, fadeDelay, null);
                    // With the default values, start delays run 0, 0.025, 0.05 and so on, reaching
                    // the 0.35 cap at the 15th shown item.
                    fadeDelay = Mathf.Min( fadeDelay + itemFadeInAddDuration, itemFadeInMaxDuration );
                }
                else {
                    item.alpha = 1.0f;
                }

                pos.x += basePos.x + columnMargin;
                columnCount ++;
                if ( ( columnCount % 3 ) == 0 ) {
                    // 改行
                    pos.x = topLeftPos.x;
                    pos.y -= basePos.y + columnMargin;
                }
            }
            else {
                // 非表示
                item.lpos = Vector3.zero;
                // Items of other types are parked at the origin and deactivated.
                item.Deactivate();
            }
        }

        // スクロールバーとスクロールビューを更新
        scrollBar.value = 0;
        // The bar is reset to 0 before the scroll view recalculates its bars for the new set of
        // items.
        scrollView.UpdateScrollbars();
    }


    /// <summary>
    /// コールバック
    /// </summary>
    private void OnItemButton( SimpleButton btn ) {

        // ボタン
        AvatarEditItemButton button = btn.GetComponent<AvatarEditItemButton>();
        if ( button == null ) return;

        // The item's type selects which equipment slot receives its id. Tail items and unlisted
        // types change no slot, but UpdateAvatar still runs.
        switch ( button.data.type ) {
        case IconItemType.body:
            currentEquipment.body 		= button.data.item_id;
            break;
        case IconItemType.head:
            currentEquipment.head 		= button.data.item_id;
            break;
        case IconItemType.accessory1:
            currentEquipment.accessory1 = button.data.item_id;
            break;
        case IconItemType.tail:
            break;
        case IconItemType.background:
            currentEquipment.background = button.data.item_id;
            break;
        default:
            break;
        }


        // アバター表示
        UpdateAvatar();
    }


    /// <summary>
    /// アバター部分を引き渡し.
    /// </summary>
    public void SetAvatarSprite( AvatarSprite avatarSprite ) {
        this.avatarSprite = avatarSprite;
    }



    /// <summary>
    /// 表示
    /// </summary>
    public void Show( bool animation = true ) {
        scrollBar.ForceUpdate();
        // Showing always discards unapplied picks, because the equipment is reloaded from
        // FriendInfo just below.
        UIChange( true, animation );

        // 装備を再度設定しておく
        currentEquipment.Set( dataManager.FriendInfo );

        // アバターの更新
        UpdateAvatar();

        // クリスタル所持数
        UpdateCrystal();
    }

    /// <summary>
    /// 非表示.
    /// </summary>
    public void Hide( bool animation = true ) {
        UIChange( false, animation );
    }

    /// <summary>
    /// アバターの更新.
    /// </summary>
    public void UpdateAvatar() {

        // アバター表現を更新
        Debug.Log("UpdateAbatar()");

        // 装備アイテムチェック用
        List<int> item_idList = currentEquipment.GetItemIdList();

        // Marks every button whose item_id is in the working equipment, including buttons hidden
        // under other tabs.
        foreach ( AvatarEditItemButton button in itemList.Values ) {

            // 装備されているかどうかを表示
            button.SetEquipment( item_idList.Contains( button.data.item_id ) );
        }

        // The preview is optional. Until SetAvatarSprite is called, only the markers update.
        if ( this.avatarSprite != null ) {
            this.avatarSprite.SetIcon( currentEquipment );
        }
    }

    /// <summary>
    /// ベースキャラクター変更.
    /// </summary>
    public void BaseCharacterChange() {

        // 装備を変更し
        currentEquipment.Set( dataManager.FriendInfo );

        // アバターを更新する
        UpdateAvatar();
    }

    /// <summary>
    /// リセット.
    /// </summary>
    public void OnReset() {

        // 装備を再度設定しておく
        currentEquipment.Set( dataManager.FriendInfo );

        // Drops every pick made since the view was last shown or applied.
        UpdateAvatar();
    }

    /// <summary>
    /// 決定.
    /// </summary>
    public void OnApply() {

        // フレンドの装備を決定情報に書き換えておく。
        dataManager.FriendInfo.SetData( currentEquipment );

        // 閉じる
        Hide();
    }

    /// <summary>
    /// 表示を閉じる.
    /// </summary>
    public void OnClose() {

        // リセットする
        OnReset();

        // 表示を閉じる
        Hide();
    }

    /// <summary>
    /// 表示変更.
    /// true: 表示.
    /// </summary>
    private void UIChange( bool show, bool animation ) {

        // isShow changes at once, before any fade completes.
        isShow = show;

        // A zero duration makes the group fades take effect immediately.
        float duration = animation ? fadeDuration : 0.0f;
        if ( showUIs != null && showUIs.Length > 0 ) {
            // 表示系フェード
            foreach (UIBase ui in showUIs ) {
                ui.Fade( show ? 1.0f : 0.0f, duration );
            }
        }
        if ( hideUIs != null && hideUIs.Length > 0 ) {
            // 非表示系フェード
            foreach( UIBase ui in hideUIs ) {
                ui.Fade( show ? 0.0f : 1.0f, duration );
            }
        }


        // Showing plays the view's position and alpha tweens forward with no delay. Without
        // animation, it jumps both tweens to their end, disables them and writes the final
        // position and alpha directly.
        if ( show ) {
            tp.delay = 0.0f;
            ta.delay = 0.0f;
            tp.PlayForward();
            ta.PlayForward();
            if ( !animation ) {
                SetTweenFactor(1.0f);
                tp.enabled = false;
                ta.enabled = false;

                lpos = tp.to;
                alpha = 1.0f;
            }
        }
        else {
            tp.PlayReverse();
            // The alpha tween is delayed so both reverse tweens finish together. For example, a
            // 0.3 s position tween and a 0.2 s alpha tween give a 0.1 s delay.
            ta.delay = tp.duration - ta.duration;
            ta.PlayReverse();
            if ( !animation ) {
                SetTweenFactor(0.0f);
                tp.enabled = false;
                ta.enabled = false;

                lpos   = tp.from;
                alpha = 0.0f;
            }
        }
    }



    /// <summary>
    /// クリスタル所持数の更新.
    /// </summary>
    public void UpdateCrystal() {
        crystalLabel.text = dataManager.ShStatus.CrystalCnt.ToString();
    }
    //--------------------------------------------------------------------------
}
}	// Obnedor
