/*
 * Copies the chosen parts of a source Transform onto this one, in world or local space. It turns
 * itself off at Start when there is no source or no part is selected.
 */
using UnityEngine;

public class TransformSync : MonoBehaviour {
	[SerializeField]
	private Transform parent;
	[SerializeField]
	private bool position;
	[SerializeField]
	private bool rotation;
	[SerializeField]
	private bool scale;
	[SerializeField]
	private bool local;

	private Transform mTrans;

	// Use this for initialization
	void Start () {
	
		if( parent == null || (!position && !rotation && !scale) ) {
			enabled = false;
		}

		mTrans = transform;

	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Runs in LateUpdate so the copy picks up changes the source made in Update during the same
	/// frame.
	/// </summary>
	void LateUpdate() {

		Sync();

	}

	void Sync() {

		if ( local ) {

			if ( position ) {
				mTrans.localPosition = parent.localPosition;
			}

			if ( rotation ) {
				mTrans.localEulerAngles = parent.localEulerAngles;
			} 

		} else {

			if ( position ) {
				mTrans.position = parent.position;
			}

			if ( rotation ) {
				mTrans.eulerAngles =  parent.eulerAngles;
			} 
		}

		// Scale is always copied as localScale, whatever the local setting.
		if ( scale ) {
			mTrans.localScale = parent.localScale;
		}

	}
}
