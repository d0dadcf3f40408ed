using UnityEngine;

namespace Obnedor.UniLib
{
	/// <summary>
	/// An empty object of an imported Swf animation, found by the label it had there.
	/// </summary>
	public class SwfEmptyObject : MonoBehaviour
	{
		[SerializeField]
		private string label;

		public string Label
		{
			get { return label; }
		}
	}
}
