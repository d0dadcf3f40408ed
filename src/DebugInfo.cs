/*
 * Keeps its object across scene loads and sets the localization language from the device's system
 * language name.
 */
using UnityEngine;

public class DebugInfo : MonoBehaviour {
	void Start () {
		DontDestroyOnLoad(gameObject);
		// UI Localizationで言語指定を可能にする.
		Localization.language = Application.systemLanguage.ToString();
	}
}
