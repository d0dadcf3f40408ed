/*
 * Places the map's guide arrow, fades it together with its children, and shows exactly one of its
 * Arrow, Touch or NextArea child sprites according to ArrowMode.
 */
using UnityEngine;

namespace Obnedor
{
	public class StageSelectMapArrow : MonoBehaviour
	{
		public enum ArrowMode
		{
			Arrow,
			Touch,
			NextArea,
		}

		public void SetPosition(Vector3 position)
		{
			this.transform.localPosition = position;
		}

		public void Fade(float from, float alpha, bool isIn)
		{
			var tweenAlphaWithChildren = TweenAlphaWithChildren.Begin(gameObject, 1.0f, alpha);
			tweenAlphaWithChildren.from = from;
			// After the one-second fade, the object is shown or hidden according to isIn, so a
			// fade-out ends inactive.
			tweenAlphaWithChildren.SetOnFinished(new EventDelegate.Callback(() =>
			                                                  {
					gameObject.SetActive(isIn);
			}));
		}

		public void ChangeSprite(ArrowMode mode)
		{
			switch (mode)
			{
			case ArrowMode.Arrow:
				VisibleCurrentArrow("Arrow");
				break;
			case ArrowMode.NextArea:
				VisibleCurrentArrow("NextArea");
				break;
			// Touch is also used for any mode value not listed above.
			default:
				VisibleCurrentArrow("Touch");
				break;
			}
		}

		private void VisibleCurrentArrow(string objName)
		{
			// Throws if the named child is missing; this activates the chosen child and hides
			// the other arrow sprites.
			foreach (Transform child in gameObject.transform)
			{
				if (child.name == "Arrow" || child.name == "Touch" || child.name == "NextArea")
				{
					child.gameObject.SetActive(child.name == objName);
				}
			}
			var touchSprite = gameObject.transform.FindChild(objName).GetComponent<UISprite>();
			touchSprite.gameObject.SetActive(true);
		}
	}
}
