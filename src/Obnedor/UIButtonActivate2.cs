/*
 * On click, sets every target GameObject active or inactive according to state, using
 * NGUITools.SetActive.
 */
using UnityEngine;

namespace Obnedor
{
	[AddComponentMenu("Obnedor/UIButton Activate2")]
	public class UIButtonActivate2 : MonoBehaviour
	{
		public GameObject[] target;
		public bool state = true;
		
		void OnClick ()
		{
			foreach(GameObject targetObject in target){
				NGUITools.SetActive(targetObject, state);
			}
		}
	}
}
