using UnityEngine;

/// <summary>
/// Only declares an empty Start; the rest of the behaviour comes from TapjoyInterface.
/// </summary>
public class StageSelectTapjoy : TapjoyInterface {
	// Use this for initialization
	void Start ()
	{
	}
}
