using UnityEngine;
using Obnedor;

/// <summary>
/// Turns off its own collider on click, blocking any further clicks.
/// </summary>
public class UIButtonOneClickOnly : MonoBehaviour {

#region MonoBehaviour implementation
	void OnClick () {
		GetComponent<Collider>().enabled = false;
	}
#endregion

}
