/*
 * Listener base for TapjoyManager results; overrides replace the empty defaults.
 */
using UnityEngine;

public class TapjoyInterface : MonoBehaviour {
	public virtual void UpdateNowPoint(int point) {}
	public virtual void CantGetPoint() {}
	public virtual void CantConnect(){}
}
