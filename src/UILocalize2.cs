using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Puts the localized text of key on the UILabel of every target, e.g. a label and its shadow
/// copy. It runs on start, on enable and when the language changes (OnLocalize).
/// </summary>
public class UILocalize2 : MonoBehaviour
{
	public string key;

	public List<GameObject> target = new List<GameObject>();

	private bool isStarted = false;

	private void Start()
	{
		isStarted = true;
		OnLocalize();
	}

	private void OnEnable()
	{
		if (isStarted)
		{
			OnLocalize();
		}
	}

	public void OnLocalize()
	{
		if (string.IsNullOrEmpty(key))
		{
			return;
		}
		string value = Localization.Get(key);
		foreach (GameObject go in target)
		{
			UILabel label = (go != null) ? go.GetComponent<UILabel>() : null;
			if (label != null)
			{
				label.text = value;
			}
		}
	}
}
