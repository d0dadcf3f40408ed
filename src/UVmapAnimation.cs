/*
 * Scrolls the vertical texture offset of each WaterFall renderer by Time.time times scrollSpeed,
 * refreshing only after more than 0.06 seconds have built up. With sakura set, scrollSpeed is
 * forced to 0.02 on every refresh.
 */
using UnityEngine;

public class UVmapAnimation : MonoBehaviour {

	public bool sakura;

	public float scrollSpeed = 4f;

	[SerializeField]
	private MeshRenderer[] WaterFall;

	float frame;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (frame > 0.06)
		{
			if (sakura) {
				scrollSpeed = 0.02f;
				float offset = Time.time * scrollSpeed;
				foreach (var fall in WaterFall) {
					fall.material.mainTextureOffset = new Vector2 (0, offset);
				}
			} else {
				float offset = Time.time * scrollSpeed;
				foreach (var fall in WaterFall) {
					fall.material.mainTextureOffset = new Vector2 (0, offset);
				}
			}

			frame = 0;
		}

		frame += Time.deltaTime;

	}
}
