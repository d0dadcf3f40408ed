/*
 * Points a widget's UILocalize component at a new key and makes it refresh its text right away.
 */
using UnityEngine;

public sealed class NGUIUtility : MonoBehaviour
{
    public static void SetLocalizeKey(UIWidget target, string key)
    {
        if (target == null) {
            return;
        }

        var localize = target.GetComponent<UILocalize>();
        if (localize != null) {
            localize.key = key;
            // DontRequireReceiver stops the message from raising an error when nothing handles
            // OnLocalize.
            localize.SendMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
        }
    }
}
