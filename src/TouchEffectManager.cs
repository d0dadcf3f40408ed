using UnityEngine;

/// <summary>
/// Shows the touch effect where each new touch lands. In manual mode (e.g. on the game board,
/// where taps have their own effects) it shows none.
/// </summary>
public class TouchEffectManager : MonoBehaviour
{
	[SerializeField]
	private GameObject effectPrefab;

	public bool IsManual { get; set; }

	private int lastTouchCount = 0;

	private void Update()
	{
		int count = Input.touchCount;
		if (count > lastTouchCount && !IsManual && effectPrefab != null)
		{
			// Screen pixels from the bottom left, moved to the UI's centre origin.
			Vector2 position = Input.GetTouch(count - 1).position;
			GameObject effect = NGUITools.AddChild(gameObject, effectPrefab);
			effect.transform.localPosition = new Vector3(position.x - Screen.width * 0.5f, position.y - Screen.height * 0.5f, 0f);
		}
		lastTouchCount = count;
	}
}
