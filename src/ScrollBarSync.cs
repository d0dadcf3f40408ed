/*
 * Copies fill settings and alpha from source widgets to target widgets every frame, pairing the
 * two arrays of each kind by index.
 */
using UnityEngine;

public class ScrollBarSync : MonoBehaviour {

    public UIWidget[] sizeSource;
    public UIWidget[] sizeTarget;

    public UIWidget[] alphaSource;
    public UIWidget[] alphaTarget;
    

    bool sizeSync  = false;
    bool alphaSync = false;

    void Start () {
        // A pair of arrays is synced only when both exist, are non-empty and have equal length; if
        // neither pair qualifies, the component disables itself after one sync call.
        sizeSync  = sizeSource != null && sizeTarget != null && sizeSource.Length > 0 && sizeSource.Length == sizeTarget.Length;
        alphaSync = alphaSource != null && alphaTarget != null && alphaSource.Length > 0 && alphaSource.Length == alphaTarget.Length;

        if( !sizeSync && !alphaSync ) {
            this.enabled = false;
        }

        OnSync();
    }

    void Update () {
       OnSync();
    }

    void OnSync()
    {
        if( sizeSync ) {
            for (int i = 0; i < sizeSource.Length; i++) {
                // Widgets that are not UIBasicSprite become null here and are skipped by SizeSync.
                SizeSync(sizeSource[i] as UIBasicSprite, sizeTarget[i] as UIBasicSprite);
            }
        }
        if( alphaSync ) {
            for (int i = 0; i < alphaSource.Length; i++)
            {
                alphaTarget[i].alpha = alphaSource[i].alpha;
            }
        }
    }

    void SizeSync(UIBasicSprite source, UIBasicSprite target)
    {
        if ( source == null || target == null )
        {
            return;
        }

        target.fillDirection = source.fillDirection;
        target.invert = source.invert;

        target.fillAmount = source.fillAmount;
        target.drawRegion = source.drawRegion;
    }
}
