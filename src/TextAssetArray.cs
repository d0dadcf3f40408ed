/*
 * An asset type holding a serialized array of text assets.
 */
using UnityEngine;

public class TextAssetArray : ScriptableObject {
    public TextAsset[] assets;   
}
