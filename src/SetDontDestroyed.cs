/*
 * Keeps this component's GameObject alive across scene loads.
 */
using UnityEngine;

public class SetDontDestroyed : MonoBehaviour {

	void Awake () {
		DontDestroyOnLoad(this.gameObject);
	}
	
}
