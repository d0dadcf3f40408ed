// Stand-in for Unity's audio types. Nothing is heard: a clip is a named holder and a source that
// is told to play has nothing to play, so it is never playing.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get { return 0f; } }
	}

	public class AudioListener : Behaviour { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;

		public bool isPlaying { get { return false; } }

		public void Play() { }
		public void Stop() { }
		public void Pause() { }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}
}
