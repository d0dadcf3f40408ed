/*
 * On Awake, indexes by Label the SwfEmptyObject components on this object and its active children,
 * and sets each one's local z to 0. Get returns the match, or null for an unknown label or before
 * Awake.
 */
using UnityEngine;
using System.Collections.Generic;
using Obnedor.UniLib;


public class SwfEmptyObjectChildrenDictionay : MonoBehaviour
{
    Dictionary<string, SwfEmptyObject> dictionay;

    public SwfEmptyObjectChildrenDictionay()
    {
    }

    void Awake()
    {
        dictionay = new Dictionary<string, SwfEmptyObject>();

        var list = GetComponentsInChildren<SwfEmptyObject>();
        foreach (var item in list)
        {
            // Dictionary.Add throws on a duplicate or null label, which stops the indexing.
            dictionay.Add(item.Label, item);

            //モーションの影響でｚ方向にずれることを避ける
            Vector3 pos = item.transform.localPosition;
            pos.z = 0;
            item.transform.localPosition = pos;
        }
    }

    public SwfEmptyObject Get(string label)
    {
        if (dictionay == null)
        {
            return null;
        }
        if (dictionay.ContainsKey(label))
        {
            return dictionay[label];
        }
        return null;
    }
}
