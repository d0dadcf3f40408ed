/*
 * Exposes two serialized references, a camera to shake and its CameraAnimation.
 */
using UnityEngine;

public class TimeAttackModel : MonoBehaviour {

	[SerializeField]
	private GameObject shakedCamera;

	[SerializeField]
	private CameraAnimation	cameraAnimation;

	public GameObject GetShakedCamera()
	{
		return shakedCamera;
	}

	public CameraAnimation GetCameraAnimation()
	{
		return cameraAnimation;
	}
}
