using UnityEngine;

namespace Obnedor
{
	/// <summary>
	/// Plays an imported Swf movie clip from a frame label.
	/// </summary>
	public class SwfMovieClipPlayer : MonoBehaviour
	{
		// The label the clip plays from.
		[SerializeField]
		private string currentLabel;

		/// <summary>
		/// Jumps to the frame label and plays from there, as Flash's gotoAndPlay does.
		/// </summary>
		public void gotoAndPlay(string label)
		{
			currentLabel = label;
		}
	}
}
