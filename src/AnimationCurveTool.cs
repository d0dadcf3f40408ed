using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Builds AnimationCurves from text.
/// </summary>
public static class AnimationCurveTool
{
	/// <summary>
	/// Reads comma separated keys of five numbers each, in the order the editor lists a key's
	/// fields: inTangent, outTangent, tangentMode, time, value. The tangent mode is not used.
	/// E.g. "0,0,0,0,0,0,0,0,1,1" is a curve from (0, 0) to (1, 1) with flat tangents.
	/// </summary>
	public static AnimationCurve GetCurve(string csv)
	{
		string[] items = csv.Split(',');
		var keys = new List<Keyframe>();
		for (int i = 0; i + 4 < items.Length; i += 5)
		{
			float inTangent = Parse(items[i]);
			float outTangent = Parse(items[i + 1]);
			float time = Parse(items[i + 3]);
			float value = Parse(items[i + 4]);
			keys.Add(new Keyframe(time, value, inTangent, outTangent));
		}
		return new AnimationCurve(keys.ToArray());
	}

	private static float Parse(string text)
	{
		return float.Parse(text.Trim(), CultureInfo.InvariantCulture);
	}
}
