using System.Collections;
using UnityEngine;

namespace Obnedor
{
	/// <summary>
	/// The open and close animation of a UIWindow on the same object. Initialize puts the window
	/// in its closed look before it opens; each animation ends when its routine ends.
	/// </summary>
	public abstract class WindowAnimationBase : MonoBehaviour
	{
		public virtual void Initialize()
		{
		}

		public abstract IEnumerator OpenAnimation();

		public abstract IEnumerator CloseAnimation();
	}
}
