using UnityEngine;

/// <summary>
/// Plays a sound when the button is clicked, through the SEManager so that the sound-effect
/// mute applies.
/// </summary>
public class UIButtonSound2 : MonoBehaviour
{
	[SerializeField]
	private AudioClip audioClip;

	private void OnClick()
	{
		if (!enabled || audioClip == null)
		{
			return;
		}
		SEManager manager = FindObjectOfType<SEManager>();
		if (manager != null)
		{
			manager.PlayOneShot(audioClip);
		}
	}
}
