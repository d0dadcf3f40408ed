/*
 * Hides its own GameObject at Start when the serialized language is Japanese; World leaves it
 * active.
 */
using UnityEngine;

public class DisableLanguage : MonoBehaviour {

	public enum Language{
		World,
		Japanese,
	}

	[SerializeField]
	Language language;


#region MonoBehaviour implementation
	void Start () {
		if(language == Language.Japanese) gameObject.SetActive(false);
	}
#endregion

}
