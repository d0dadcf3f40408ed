// Stands in for NGUI's UICamera: the event system of the UI. Nothing is hit by a ray here; the
// host names the object that is touched through Tap, and it gets NGUI's messages.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	// Gets the events when nothing is hit.
	public static GameObject fallThrough;

	public bool useMouse = true;
	public bool useTouch = true;

	// Host entry: a tap on the object (null: on empty space, which goes to fallThrough). It gets
	// OnPress(true), OnPress(false) and OnClick, as a press and release on it would send. An
	// inactive object, or one whose collider is turned off, takes no events.
	public static void Tap(GameObject go)
	{
		if (go == null) go = fallThrough;
		if (go == null || !go.activeInHierarchy) return;
		Collider col = go.GetComponent<Collider>();
		if (col != null && !col.enabled) return;
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}
}
