using System.Collections;
using UnityEngine;

/// <summary>
/// Zooms the viewport camera it sits on with a two-finger pinch and moves it onto a point. The
/// zoom is the camera's scale (larger shows more), kept between minScale and maxScale; the
/// position is kept inside the map so the view does not leave it.
/// </summary>
[RequireComponent(typeof(PinchInOutManager))]
public class PinchInOut : MonoBehaviour
{
	public float maxScale = 2f;

	[SerializeField]
	private float minScale = 1f;

	// Scale change for one unit of pinch distance change.
	[SerializeField]
	private float pinchRate = 0.0005f;

	// Half the map's size; zero leaves the camera free.
	[SerializeField]
	private Vector2 areaExtents = Vector2.zero;

	// Half the size of the view at scale 1.
	[SerializeField]
	private Vector2 viewExtents = new Vector2(480f, 320f);

	public float currentScale
	{
		get { return transform.localScale.x; }
	}

	private void Start()
	{
		GetComponent<PinchInOutManager>().onPinchGesture += OnPinch;
	}

	// Fingers moving apart give a positive change, which zooms in.
	private void OnPinch(float deltaLength)
	{
		SetScale(currentScale - deltaLength * pinchRate);
	}

	public void SetScale(float scale)
	{
		scale = Mathf.Clamp(scale, minScale, maxScale);
		transform.localScale = new Vector3(scale, scale, 1f);
		transform.localPosition = Fit(transform.localPosition);
	}

	/// <summary>
	/// Centres the camera on position, kept inside the map at the current scale; with anim it
	/// moves there along curve over duration seconds.
	/// </summary>
	public void FitAndOffset(Vector3 position, AnimationCurve curve, bool anim, float duration)
	{
		Vector3 target = Fit(new Vector3(position.x, position.y, transform.localPosition.z));
		StopAllCoroutines();
		if (!anim || duration <= 0f)
		{
			transform.localPosition = target;
			return;
		}
		StartCoroutine(Move(transform.localPosition, target, curve, duration));
	}

	private IEnumerator Move(Vector3 from, Vector3 to, AnimationCurve curve, float duration)
	{
		float time = 0f;
		while (time < duration)
		{
			time += Time.deltaTime;
			float factor = curve.Evaluate(Mathf.Clamp01(time / duration));
			transform.localPosition = from + (to - from) * factor;
			yield return null;
		}
		transform.localPosition = to;
	}

	private Vector3 Fit(Vector3 position)
	{
		if (areaExtents == Vector2.zero)
		{
			return position;
		}
		float x = Mathf.Max(0f, areaExtents.x - viewExtents.x * currentScale);
		float y = Mathf.Max(0f, areaExtents.y - viewExtents.y * currentScale);
		return new Vector3(Mathf.Clamp(position.x, -x, x), Mathf.Clamp(position.y, -y, y), position.z);
	}
}
