/*
 * Character column that collects the UILabels on its localization targets so one name can be
 * written to all of them. It also randomizes the starting phase of its glow tweens and forwards
 * profile and select taps, with its charaId, to the assigned handlers.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Obnedor
{
public class CharacterSelectPopupCharacterColumn : UIBase {

  public delegate void OnColumnButton(int index);

  public UISprite profileButtonSprite;
  public UILocalize2 nameLocalize;
  public UISprite characterSprite;
  public UISprite rightLine;
  public TweenAlpha[] characterGlowTA;

  public int charaId;

  public Vector2 rect = new Vector2( 32, 32 );

  public virtual void Init() {
    // The label list is rebuilt only when there are targets. Targets without a UILabel are
    // skipped.
    if( nameLocalize.target.Count > 0 ) {
      nameLables.Clear();
      foreach( GameObject target in nameLocalize.target ) {
        UILabel label = target.GetComponent<UILabel>();
        if( label ) {
          nameLables.Add( label );
        }
      }
    }

    if( characterGlowTA.Length > 0 ) {
      foreach( TweenAlpha ta in characterGlowTA ) {
        // Gives each tween a random phase, for example 0.37 and 0.81, so the glows start at
        // different points in their fades.
        ta.tweenFactor = UnityEngine.Random.Range( 0.01f, 0.99f );
      }
    }
  }

  public virtual void SetCharacterName( string name ) {

    foreach( UILabel target in nameLables ) {
      target.text = name;
    }
  }

  private List<UILabel> nameLables = new List<UILabel>();
  public OnColumnButton onProfiel;
  public OnColumnButton onSelect;

  /// <summary>
  /// Passes this column's charaId to the assigned handler.
  /// </summary>
  void OnProfiel() {
    onProfiel( charaId );
  }
  void OnSelect() {
    onSelect( charaId );
  }
}
}
