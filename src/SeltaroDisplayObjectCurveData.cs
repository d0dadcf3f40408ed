/*
 * Unity asset storing one animation curve together with a color and time value.
 */
using UnityEngine;

#region SeltaroDisplayObjectCurveData class
public class SeltaroDisplayObjectCurveData : ScriptableObject
{
	public AnimationCurve curve;
	public Color color;
	public float time;
}
#endregion
