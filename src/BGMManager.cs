using System.Collections;
using UnityEngine;
using Obnedor;

/// <summary>
/// Optional manager that plays one background tune at a time through the AudioSource on its
/// object. The mute setting is kept in PlayerPrefs ("BGM_PRONUNCIATION_FLAG", 1 = muted),
/// where CommonManager reads it at boot.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class BGMManager : ManagerBase
{
	public enum BGMType
	{
		StageSelect,
		Game_noarml,
		Game_hard,
		Tezumari,
		ClearStage,
	}

	private const string MuteKey = "BGM_PRONUNCIATION_FLAG";

	// One clip for each BGMType, in the enum's order.
	[SerializeField]
	private AudioClip[] clips;

	[SerializeField]
	private float volume = 1f;

	[SerializeField]
	private float fadeDuration = 1f;

	private AudioSource source;
	private bool isMute = false;
	private bool hasTune = false;
	private BGMType currentType;

	private AudioSource Source
	{
		get
		{
			if (source == null)
			{
				source = GetComponent<AudioSource>();
			}
			return source;
		}
	}

	public bool muteFlag
	{
		get { return isMute; }
		set
		{
			isMute = value;
			Source.mute = value;
			PlayerPrefs.SetInt(MuteKey, value ? 1 : 0);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Replaces the current tune. A tune that fades in starts silent and rises to the volume
	/// over fadeDuration.
	/// </summary>
	public void StartBGM(BGMType type, bool loop, bool fadeIn)
	{
		StopAllCoroutines();
		AudioSource audio = Source;
		audio.Stop();
		int index = (int)type;
		audio.clip = (clips != null && index < clips.Length) ? clips[index] : null;
		audio.loop = loop;
		audio.mute = isMute;
		currentType = type;
		hasTune = true;
		if (fadeIn)
		{
			audio.volume = 0f;
			StartCoroutine(Fade(volume, false));
		}
		else
		{
			audio.volume = volume;
		}
		audio.Play();
	}

	public void StopBGM(bool fadeOut)
	{
		StopAllCoroutines();
		hasTune = false;
		if (fadeOut)
		{
			StartCoroutine(Fade(0f, true));
		}
		else
		{
			Source.Stop();
		}
	}

	public bool IsPlaying(BGMType type)
	{
		return hasTune && currentType == type && Source.isPlaying;
	}

	private IEnumerator Fade(float to, bool stopAtEnd)
	{
		AudioSource audio = Source;
		float from = audio.volume;
		float time = 0f;
		while (time < fadeDuration)
		{
			time += Time.unscaledDeltaTime;
			audio.volume = Mathf.Lerp(from, to, fadeDuration > 0f ? time / fadeDuration : 1f);
			yield return null;
		}
		audio.volume = to;
		if (stopAtEnd)
		{
			audio.Stop();
		}
	}
}
