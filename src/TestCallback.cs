/*
 * Pinch-to-zoom handler. Start finds PinchInOutManager and OneValueScale on the same object and
 * subscribes to pinch start, end and gesture events. Negative gesture values shrink the scale and
 * positive ones grow it, each by the value's size divided by 5000, with every event logged to the
 * device console.
 */
using UnityEngine;

public class TestCallback : MonoBehaviour {
	private OneValueScale mScaler;

	void Start () {

		PinchInOutManager pinchManager = gameObject.GetComponent<PinchInOutManager>();
		mScaler = (OneValueScale)gameObject.GetComponent( "OneValueScale" );

		pinchManager.onPinchGesture += ListenPinchGesture;
		pinchManager.onPinchStart += ListenStartPinch;
		pinchManager.onPinchEnd += ListenEndPinch;

	}

	void Update () {

	}

	void ListenStartPinch() {
		Obnedor.DeviceConsole.Log( "Start!!" );
	}

	void ListenEndPinch() {
		Obnedor.DeviceConsole.Log( "end" );
	}

	void ListenPinchGesture( float getValue ) {

		// A value of zero takes the pinch-out path and adds nothing.
		if ( getValue < 0f ) {
			ListenPinchIn( -getValue );
		} else {
			ListenPinchOut( getValue );
		}

	}

	void ListenPinchIn( float getValue ) {

		float currentScale = mScaler.scale;
		// A pinch-in of 500 takes a scale of 1.0 down to 0.9; the result never goes below 0.45.
		currentScale -= getValue / 5000f;

		if ( currentScale < 0.45f ) {
			currentScale = 0.45f;
		}

		mScaler.scale = currentScale;
		Obnedor.DeviceConsole.Log( string.Format( "In {0}", getValue ) );

	}

	void ListenPinchOut( float getValue ) {

		float currentScale = mScaler.scale;
		// A pinch-out of 2500 takes 2.0 up to 2.5, the upper limit.
		currentScale += getValue / 5000f;

		if ( currentScale > 2.5f ) {
			currentScale = 2.5f;
		}

		mScaler.scale = currentScale;
		Obnedor.DeviceConsole.Log( string.Format( "Out {0}", getValue ) );

	}
}
