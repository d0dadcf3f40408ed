using UnityEngine;

namespace Obnedor
{
	/// <summary>
	/// Parent of the open popups. While a popup is open the veil (a dim sheet outside this
	/// object) covers what lies behind; isVeilActive turns it off. ForceFront raises the popup
	/// panel above every other UI, e.g. for an error shown during a fade.
	/// </summary>
	public class PopupRoot : MonoBehaviour
	{
		[SerializeField]
		private GameObject veil;

		// The panel depth used while forced to the front.
		[SerializeField]
		private int frontDepth = 10000;

		private bool veilActive = true;
		private bool isFront = false;
		private int normalDepth;

		public bool isVeilActive
		{
			get { return veilActive; }
			set
			{
				veilActive = value;
				UpdateVeil();
			}
		}

		public void ForceFront(bool front)
		{
			if (isFront == front)
			{
				return;
			}
			isFront = front;
			UIPanel panel = GetComponent<UIPanel>();
			if (panel == null)
			{
				return;
			}
			if (front)
			{
				normalDepth = panel.depth;
				panel.depth = frontDepth;
			}
			else
			{
				panel.depth = normalDepth;
			}
		}

		private void LateUpdate()
		{
			UpdateVeil();
		}

		private void UpdateVeil()
		{
			if (veil == null)
			{
				return;
			}
			bool show = veilActive && transform.childCount > 0;
			if (veil.activeSelf != show)
			{
				veil.SetActive(show);
			}
		}
	}
}
