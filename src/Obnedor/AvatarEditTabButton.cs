/*
 * Tab button that swaps its sprite between a normal name and a focused name, recolors its label
 * outline, and shows a glow sprite while focused. Init must run before SetFocus. It derives both
 * sprite names from the sprite set in the scene, and it makes sure the glow sprite has a UIBase,
 * which SetFocus uses to activate or deactivate the glow.
 */
using UnityEngine;


namespace Obnedor
{
/// <summary>
/// アバター制御の変更可能な制御部のタブボタン.
/// </summary>
public class AvatarEditTabButton : SimpleButton {

    [SerializeField]
    private UISprite mainSprite;
    [SerializeField]
    private UISprite glowSprite;
    [SerializeField]
    private UILabel	label;
    [SerializeField]
    public IconItemType itemType;

    private UIBase	glowUI;

    /// <summary>
    /// Being static, both colors are shared by every tab and come from these initializers. Unity
    /// does not serialize static fields.
    /// </summary>
    [SerializeField]
    private static Color	normalColor = new Color(40.0f / 255.0f, 95.0f / 255.0f, 141.0f / 255.0f );
    [SerializeField]
    private static Color 	focusColor = new Color (177.0f / 255.0f, 35.0f / 255.0f, 112.0f / 255.0f);
    private bool 			isFocus = false;
    private string			normalSpriteName = string.Empty;
    private string			focusSpriteName = string.Empty;
    //--------------------------------------------------------------------------

    public void Init() {

        // ノーマルとフォーカス、それぞれのスプライト名を取得
        string spriteName = mainSprite.spriteName;
        // For example, "tab_head_on" gives normal "tab_head" and focus "tab_head_on". Plain
        // "tab_head" gives the same pair.
        if ( spriteName.EndsWith("_on") ) {
            // "_on"がついていればフォーカス名として読み込み、ノーマルの名前をクリップして作成
            focusSpriteName = spriteName;
            normalSpriteName = spriteName.Substring( 0, spriteName.Length - "_on".Length );
        } else {
            // ついていないのでノーマルで読み込み、"_on"を付けてフォーカスを作成
            normalSpriteName = spriteName;
            focusSpriteName = spriteName + "_on";
        }

        // フォーカス時に光エフェクトするスプライトの用意
        glowUI = glowSprite.GetComponent<UIBase>();
        // A newly added UIBase starts at alpha 0 with its alpha tween at the start, so the glow
        // stays hidden until the first focus. An existing UIBase is used as already configured.
        if ( glowUI == null ) {
            glowUI = glowSprite.gameObject.AddComponent<UIBase>();
            glowUI.widget.alpha = 0.0f;
            glowUI.ta.tweenFactor = 0.0f;
            glowUI.ta.enabled = true;
        }
    }


    /// <summary>
    /// 選択状態の設定.
    /// </summary>
    public void SetFocus( bool focus, bool force = false ) {

        // 強制更新時か、またはフォーカス変化した場合に実行
        if ( (focus && !isFocus) || (focus && force) ) {
            //フォーカスする

            isFocus = true;

            // Entered when focus turns on, or whenever focus is forced. A repeated SetFocus(true)
            // without force does nothing. The glow tween is restarted from 0 each time.
            mainSprite.spriteName = focusSpriteName;

            label.effectColor = focusColor;

            glowSprite.color = focusColor;
            glowUI.Activate();
            glowUI.ta.tweenFactor = 0.0f;
        }
        else if ( !focus && ( isFocus || force ) ) {
            //フォーカス解除

            isFocus = false;

            // Unfocusing runs only if the tab is focused or the call is forced, which is why
            // Init's SetFocus(false, true) can set the normal look on a fresh tab.
            mainSprite.spriteName = normalSpriteName;

            label.effectColor = normalColor;

            glowUI.Deactivate();
        }
    }

    //--------------------------------------------------------------------------
}
}	// Obnedor
