/*
 * Vector3 helpers: an aim rotation about the z axis measured from +x, and component-wise equality,
 * either exact or through Mathf.Approximately.
 */
using UnityEngine;

public static class VectorExtension
{
	public static Quaternion ToAimQuaternion(this Vector3 to)
	{
		float angle = Vector3.Angle(to, Vector3.right);
		// Vector3.Angle is unsigned, so the sign of the cross product's z picks the direction. For
		// (0,1,0), the angle is 90 and cross z is -1, so the result rotates +x onto +y about
		// +forward.
		if (Vector3.Cross(to.normalized, Vector3.right).z >= 0.0f)
		{
			return Quaternion.AngleAxis(angle, -Vector3.forward);
		}
		else
		{
			return Quaternion.AngleAxis(angle, Vector3.forward);
		}
	}

	public static bool Equal(this Vector3 origin,Vector3 target,bool approximately)
	{
		if (approximately) 
		{
			return Mathf.Approximately (origin.x, target.x) && Mathf.Approximately (origin.y, target.y) && Mathf.Approximately (origin.z, target.z);
		} 
		else 
		{
			return origin.x == target.x && origin.y == target.y && origin.z == target.z;
		}
	}
}
