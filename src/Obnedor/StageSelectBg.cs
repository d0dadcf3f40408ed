/*
 * Shows the normal or hard background at start and moves the sky opposite the viewport camera, for
 * parallax, whenever the camera's position changes. On a difficulty change it plays the sky's
 * TweenColor forward for hard and in reverse for normal.
 */
using UnityEngine;
using Obnedor;

namespace Obnedor
{
	public class StageSelectBg : MonoBehaviour
	{
		[SerializeField]
		private GameObject normal;

		[SerializeField]
		private GameObject hard;

		[SerializeField]
		private GameObject sky;

		[SerializeField]
		private PinchInOut viewportCamera;

		private Vector3 oldCameraPos = Vector3.zero;

		private void Start()
		{
			var commonManager = CommonManager.GetInstance();

			normal.gameObject.SetActive(!commonManager.IsHard);
			hard.gameObject.SetActive(commonManager.IsHard);
		}

		private void Update()
		{
			if(oldCameraPos != viewportCamera.transform.localPosition)
			{
				var pos = viewportCamera.transform.localPosition;
				// Example: a camera at (1000, 100) puts the sky at (-1, -5, 8.6).
				sky.transform.localPosition = new Vector3(pos.x * -0.001f, pos.y * -0.05f, 8.6f);
				oldCameraPos = viewportCamera.transform.localPosition;
			}
		}

		public void ChangeDifficulty(bool isHard)
		{
			var tweenColor = sky.GetComponent<TweenColor>();
			tweenColor.enabled = true;
			tweenColor.Play(isHard);
		}
	}
}
