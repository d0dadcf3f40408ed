/*
 * Column variant that shows an avatar icon built for a base character.
 */
using UnityEngine;

namespace Obnedor
{
public class CharacterSelectPopupIconColumn : CharacterSelectPopupCharacterColumn {

  [SerializeField]
  private GameObject iconAnchor;
  private AvatarSprite icon;
  [SerializeField]
  private int iconSize = 128;
  [SerializeField]
  private int iconDepth = 1030;

  /// <summary>
  /// Replaces the base Init entirely, so no name labels are collected and glow phases are not
  /// randomized.
  /// </summary>
  public override void Init() {
    icon = AvatarSpriteManager.CreateFriendIcon( iconAnchor );
  }

  public void SetIcon( int base_chara ) {
    charaId = base_chara;
    // Only the base character is set; the other five values are 0.
    icon.SetIcon( new AvatarItemData( base_chara, 0, 0, 0, 0, 0 ) );

    icon.SetSize( iconSize );
    icon.SetDepth( iconDepth );
  }
}
}
