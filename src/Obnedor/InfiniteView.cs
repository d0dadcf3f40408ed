/*
 * Unity component whose only method, PlayAnimation, has an empty body, so calling it does nothing.
 */
using UnityEngine;

namespace Obnedor
{
	public class InfiniteView : MonoBehaviour
	{
		public void PlayAnimation()
		{
		}
	}
}
