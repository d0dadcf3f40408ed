/*
 * An asset holding serializable records that pair a product id and a purchase flag with locked
 * stage numbers.
 */
using UnityEngine;


[System.Serializable]
public class UnlockItemData {
    public bool isPaymented;
    public string productID;
    public int[] lockStageNumbers;
}

public class UnlockItemDataObject : UnityEngine.ScriptableObject {
    public UnlockItemData[] list;
}
