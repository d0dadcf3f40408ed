using UnityEngine;

/// <summary>
/// Spins each mesh about y; speed must have at least as many entries as mesh.
/// </summary>
public class ObjectRotation : MonoBehaviour {
	
	[SerializeField]
	private GameObject[] mesh;

	[SerializeField]
	private float[]      speed;



	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		for (int i = 0; i < mesh.Length; i++)
		{
			// Rotates by speed[i] times deltaTime degrees each frame, so speed is degrees per
			// second.
			mesh[i].transform.Rotate (new Vector3 (0f, speed[i] * Time.deltaTime, 0f));
		}
	}
}
