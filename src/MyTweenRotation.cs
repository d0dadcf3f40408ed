/*
 * Sets local rotation from Euler angles interpolated between from and to, then converted to a
 * quaternion.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Tween/360Rotation")]
public class MyTweenRotation : TweenRotation
{
    protected override void OnUpdate(float factor, bool isFinished)
    {
        cachedTransform.localRotation = Quaternion.Euler(Vector3.Slerp(from, to, factor));
    }
}
