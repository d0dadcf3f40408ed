/*
 * Scales x and y by one value each frame, even in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class OneValueScale : MonoBehaviour {

	public float	scale = 1.0f;
	
	void Update ()
	{
		transform.localScale = new Vector3(scale, scale, 1.0f);
	}
}
