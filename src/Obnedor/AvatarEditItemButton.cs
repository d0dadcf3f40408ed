/*
 * Grid button for one avatar item. Init stores the item data and shows the item's sprite when the
 * atlas has one by that filename; otherwise it shows the filename as text. It also shows the
 * item's status number beside a crystal. GetSize reports the collider's width and height for grid
 * layout, and SetEquipment toggles the equipped marker.
 */
using UnityEngine;


namespace Obnedor
{
/// <summary>
/// アバター制御の変更可能な制御部のボタン.
/// </summary>
public class AvatarEditItemButton : SimpleButton {

    [SerializeField]
    private UISprite	mainSprite;
    [SerializeField]
    private GameObject	newMark;

    [SerializeField]
    private GameObject	crystalFrame;
    [SerializeField]
    private GameObject	crystal;
    [SerializeField]
    private UILabel		crystalLabel;

    [SerializeField]
    private UISprite	equipmentSprite;

    public UILabel debugLabel;
    //--------------------------------------------------------------------------

    public IconItemList.IconItemData	data { get; private set; }

    /// <summary>
    /// 初期化.
    /// </summary>
    public void Init( IconItemList.IconItemData itemData ) {

        // A null item leaves the button untouched: data keeps its previous value and the new mark
        // is not hidden.
        if ( itemData == null ) {
            return;
        }
        // newマークの非アクティブ
        newMark.SetActive( false );

        data = itemData;

        // デバッグ表示
        debugLabel.text = itemData.filename;

        // スプライトが存在しないならデバッグ表示
        if ( mainSprite.atlas.GetSprite( data.filename ) != null ) {
            mainSprite.gameObject.SetActive( true );
            mainSprite.spriteName = data.filename;
            debugLabel.gameObject.SetActive( false );
        } else {
            mainSprite.gameObject.SetActive( false );
            debugLabel.gameObject.SetActive( true );
        }

        crystal.SetActive( true );

        crystalLabel.text = data.status.ToString();
        // Status 0 hides the crystal frame, but the label still reads "0". Init never activates
        // the frame, so a nonzero status leaves it as it was.
        if ( data.status == 0 ) {
            crystalFrame.SetActive( false );
        }
    }

    /// <summary>
    /// サイズを返す.
    /// </summary>
    public Vector2 GetSize() {
        // Returns zero when no collider is set. For example, a 120×140×1 box gives (120, 140), and
        // its depth is dropped.
        if ( col == null ) {
            return Vector2.zero;
        }
        BoxCollider box = col;
        if ( box != null) {
            return new Vector2(box.size.x, box.size.y );
        }
        return Vector2.zero;
    }


    /// <summary>
    /// 装備.
    /// </summary>
    public void SetEquipment( bool equipment )
    {
        equipmentSprite.gameObject.SetActive( equipment );
    }

}
}	// Obnedor
