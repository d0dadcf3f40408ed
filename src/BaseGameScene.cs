using UnityEngine;

/// <summary>
/// Frame timing shared by the game's scenes.
/// </summary>
public static class BaseGameScene
{
	/// <summary>
	/// Seconds since the last frame, scaled by Time.timeScale.
	/// </summary>
	public static float deltaTime
	{
		get { return Time.deltaTime; }
	}
}
