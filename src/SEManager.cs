using UnityEngine;
using Obnedor;

/// <summary>
/// Optional manager that plays sound effects through the AudioSource on its object. The mute
/// setting is kept in PlayerPrefs ("SE_PRONUNCIATION_FLAG", 1 = muted), where CommonManager
/// reads it at boot.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class SEManager : ManagerBase
{
	private const string MuteKey = "SE_PRONUNCIATION_FLAG";

	private bool isMute = false;

	public bool muteFlag
	{
		get { return isMute; }
		set
		{
			isMute = value;
			PlayerPrefs.SetInt(MuteKey, value ? 1 : 0);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Plays the clip over whatever is playing; nothing while muted.
	/// </summary>
	public void PlayOneShot(AudioClip clip)
	{
		if (isMute || clip == null)
		{
			return;
		}
		GetComponent<AudioSource>().PlayOneShot(clip);
	}
}
