using UnityEngine;

// Unity ライフサイクルメソッドの起動順:
// Awake -> OnEnabled -> Start -> Update -> OnDisabled -> OnDestroy

public class StartWithGotoAndPlay : MonoBehaviour
{
		[SerializeField]
		private Obnedor.SwfMovieClipPlayer
				player;
		[SerializeField]
		private string
				clipname;

		// Use this for initialization
		private void Awake ()
		{
				// When no player is assigned in the inspector, the player on this same object is
				// used.
				if (player == null) {
						player = GetComponent<Obnedor.SwfMovieClipPlayer> ();
				}
		}

		// Use this for initialization
		private void Start ()
		{
				// Playback starts in Start, after every Awake, so the player has finished its own
				// setup.
				if (player != null) {
						player.gotoAndPlay (clipname);
				}
		}

		// Update is called once per frame
		private void Update ()
		{
		}
}
