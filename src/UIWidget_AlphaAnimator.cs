/*
 * Copies the alpha field onto a widget every frame, in the editor as well, so animating this field
 * drives the widget's transparency.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIWidget_AlphaAnimator : MonoBehaviour {

    public UIWidget widget;
    [Range(0,1)]
    public float alpha = 1f;


	void Update () {
        OnUpdate();
    }

    public void OnUpdate() {
        if( widget == null ) return;
        widget.alpha = alpha;
    }


    [ContextMenu("Get UIWidget")]
    public void GetUIWidget() {
        widget = GetComponent<UIWidget>();
    }

    [ContextMenu("Get UISprite")]
    public void GetUISprite() {
        // The context menu items fill widget from a component on this object; if none is found,
        // OnUpdate does nothing.
        widget = GetComponent<UISprite>();
    }

    [ContextMenu("Get UITexture")]
    public void GetUITexture() {
        widget = GetComponent<UITexture>();
    }
}
