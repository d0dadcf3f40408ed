/*
 * Extension helpers for GameObject hierarchies. They destroy or move all children, add empty or
 * prefab children that take the parent's layer, and clone an object under its own parent or a
 * given root. Each Duplicate overload does Instantiate, then reparent, then CopyTransform, and the
 * generic overloads just fetch a component from the clone.
 */
using UnityEngine;
using System.Collections.Generic;
//CommonLib->Lib

/// <summary>
/// GameObject系の拡張定義メソッドを格納したクラス
/// </summary>
public static class GameObjectExtension
{
	//子オブジェクト全削除
    public static void DestoryChildren(this GameObject obj, GameObject without = null)
    {
		if (obj == null) { return; }

		//４．０の階層構造崩れない様にListであつめる
		List<GameObject> list = new List<GameObject> ();

		for( int i = 0; i < obj.transform.childCount; i ++)
		{
			list.Add(obj.transform.GetChild(i) .gameObject );
		}

		foreach (GameObject o in list)
		{
			// without is compared by reference, so only that one direct child is spared; its own
			// children are untouched either way.
			if (without != null )
			{
				if (o == without) 
				{
					continue;
				}
			}
			NGUITools.Destroy(o);
		}
    }

    //子ども全て移動
    public static void ChildMoveTo(this GameObject fromObj, GameObject toObj)
    {
        Transform childTransform;
        // Index 0 is always taken because reparenting removes the child from fromObj, so the loop
        // ends when none are left. Setting parent keeps world values, which is why local position
        // and scale are saved first and restored after. Rotation is not restored.
        while (fromObj.transform.childCount > 0)
        {
            childTransform = fromObj.transform.GetChild(0);
            var localPosition = childTransform.transform.localPosition;
            var localScale = childTransform.transform.localScale;
            childTransform.gameObject.layer = toObj.layer;
            childTransform.parent = toObj.transform;
            childTransform.localPosition = localPosition;
            childTransform.localScale = localScale;
        }
    }


    //子ども追加（正直ＮＧＵＩで事足りる）
    public static GameObject AddChild(
        this GameObject parent, bool reset_transform)
    {
        GameObject go = new GameObject();
        if (parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            if (reset_transform)
            {
                t.localPosition = Vector3.zero;
                t.localRotation = Quaternion.identity;
                t.localScale = Vector3.one;
            }
            // The child takes the parent's layer. With a null parent, the new object stays at the
            // scene root with default values.
            go.layer = parent.layer;
        }
        return go;
    }

	// Prefab
    public static GameObject AddChild(
        this GameObject parent, GameObject prefab, bool reset_transform)
    {
        GameObject go = MonoBehaviour.Instantiate(prefab);

        // The clone is reparented only when both it and parent are non-null; otherwise it is
        // returned where Instantiate left it.
        if (go != null && parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            if (reset_transform)
            {
                t.localPosition = Vector3.zero;
                t.localRotation = Quaternion.identity;
                t.localScale = Vector3.one; 
            }
            go.layer = parent.layer;
        }
        return go;
    }

    public static GameObject DuplicateGameObject(this GameObject source)
    {
        if (source == null) { return null; }

        var c = MonoBehaviour.Instantiate(source);
        // The clone sits next to the source under the same parent, so the copied local values
        // reproduce the source's placement.
        c.transform.parent = source.transform.parent;
        CopyTransform(c.transform, source.transform);

        return c;
    }

    public static TClass DuplicateGameObject<TClass>(this GameObject source)
        where TClass : Component
    {
        var go = DuplicateGameObject(source);
        return (go == null) ? null : go.GetComponent<TClass>();
    }

    public static GameObject DuplicateGameObject(this GameObject source, GameObject root)
    {
        if (source == null) { return null; }

        var c = MonoBehaviour.Instantiate(source);
        // Only source is checked for null; root must be non-null.
        c.transform.parent = root.transform;
        CopyTransform(c.transform, source.transform);

        return c;
    }

    public static TClass DuplicateGameObject<TClass>(this GameObject source, GameObject root)
        where TClass : Component
    {
        var go = DuplicateGameObject(source, root);
        return (go == null) ? null : go.GetComponent<TClass>();
    }

    /// <summary>
    /// Copies local position and scale but world rotation. Under a different parent, the target
    /// therefore keeps the source's world orientation while using its local offsets.
    /// </summary>
    public static void CopyTransform(Transform target, Transform source)
    {
        target.localPosition = source.localPosition;
        target.rotation = source.rotation;
        target.localScale = source.localScale;
    }
}
