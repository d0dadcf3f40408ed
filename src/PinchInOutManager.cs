/*
 * Watches touches every frame and reports two-finger pinches. It raises a start event when two
 * touches appear, an end event when the count changes away from two, and in between the change in
 * finger distance per frame. That distance is measured in VirtualScreenSize units and scaled by
 * frame time, so the reported speed does not depend on resolution or frame rate. centerPos and
 * firstCenter give the touch midpoint relative to the screen center in real pixels.
 */
using System;
using UnityEngine;

public class PinchInOutManager : MonoBehaviour
{
	/// <summary>
	/// deltaLength is positive when the fingers spread and negative when they close.
	/// </summary>
	public delegate void PinchGesture(float deltaLength);

	public delegate void PinchStartDelegate();

	public delegate void PinchEndDelegate();

	private const int DEFAULT_SCREEN_WIDTH1 = 960;

	private const int DEFAULT_SCREEN_WIDTH2 = 1136;

	private const int DEFAULT_SCREEN_HEIGHT = 640;

	private const int DEFAULT_SCREEN_WIDTH3 = 1200;

	private const int DEFAULT_SCREEN_HEIGHT3 = 800;

	private const int TEST_RATE_VALUE = 500;

	private bool mInitFlag;

	private bool mPinchStartFlag;

	/// <summary>
	/// Squared distance between the two scaled touches; the root is taken only in GetPinchGesture.
	/// </summary>
	private float mLength;

	private float mOldLength;

	private float mDeltaTime;

	private Vector2 mScreenSize;

	private Vector2 mCenterPos;

	private Vector2 mFirstCenterPos;

	/// <summary>
	/// Virtual-to-real scale, computed once on the first Update and not refreshed if the resolution
	/// changes later.
	/// </summary>
	private Vector2 mNowScreenRate;

	/// <summary>
	/// A zero component makes Start fall back to the real screen size, giving a scale of 1.
	/// </summary>
	public Vector2 VirtualScreenSize = new Vector2(960f, 640f);

	/// <summary>
	/// Scales the per-frame change. With 1000 and deltaTime 0.02, each frame's change is multiplied
	/// by 1000 / 20 = 50.
	/// </summary>
	public float StandardTime = 1000f;

	private event PinchGesture _onPinchGesture;

	private event PinchStartDelegate _onPinchStart;

	private event PinchEndDelegate _onPinchEnd;

	public event PinchGesture onPinchGesture
	{
		add
		{
			this._onPinchGesture += value;
		}
		remove
		{
			this._onPinchGesture -= value;
		}
	}

	public event PinchStartDelegate onPinchStart
	{
		add
		{
			this._onPinchStart += value;
		}
		remove
		{
			this._onPinchStart -= value;
		}
	}

	public event PinchEndDelegate onPinchEnd
	{
		add
		{
			this._onPinchEnd += value;
		}
		remove
		{
			this._onPinchEnd -= value;
		}
	}

	public Vector2 centerPos => this.mCenterPos;

	public Vector2 firstCenter => this.mFirstCenterPos;

	/// <summary>
	/// Unsubscribes every handler in invocation-list order, stopping once the event becomes null,
	/// so no subscriber stays referenced after destruction.
	/// </summary>
	private void OnDestroy()
	{
		if (this._onPinchGesture != null)
		{
			Delegate[] invocationList = this._onPinchGesture.GetInvocationList();
			if (invocationList != null && invocationList.Length > 0)
			{
				for (int i = 0; i < invocationList.Length; i++)
				{
					PinchInOutManager.PinchGesture pinchGesture = (PinchInOutManager.PinchGesture)invocationList[i];
					this._onPinchGesture -= pinchGesture;
					if (this._onPinchGesture == null)
					{
						break;
					}
				}
			}
		}
		if (this._onPinchStart != null)
		{
			Delegate[] invocationList2 = this._onPinchStart.GetInvocationList();
			if (invocationList2 != null && invocationList2.Length > 0)
			{
				for (int j = 0; j < invocationList2.Length; j++)
				{
					PinchInOutManager.PinchStartDelegate pinchStartDelegate = (PinchInOutManager.PinchStartDelegate)invocationList2[j];
					this._onPinchStart -= pinchStartDelegate;
					if (this._onPinchStart == null)
					{
						break;
					}
				}
			}
		}
		if (this._onPinchEnd != null)
		{
			Delegate[] invocationList3 = this._onPinchEnd.GetInvocationList();
			if (invocationList3 != null && invocationList3.Length > 0)
			{
				for (int k = 0; k < invocationList3.Length; k++)
				{
					PinchInOutManager.PinchEndDelegate pinchEndDelegate = (PinchInOutManager.PinchEndDelegate)invocationList3[k];
					this._onPinchEnd -= pinchEndDelegate;
					if (this._onPinchEnd == null)
					{
						break;
					}
				}
			}
		}
	}

	private void Start()
	{
		this.mScreenSize = new Vector2((float)Screen.width, (float)Screen.height);
		if (this.VirtualScreenSize.x == 0f || this.VirtualScreenSize.y == 0f)
		{
			this.VirtualScreenSize = this.mScreenSize;
		}
	}

	private void Update()
	{
		int touchCount = Input.touchCount;
		this.mDeltaTime = Time.deltaTime;
		if (!this.mInitFlag)
		{
			this.mInitFlag = true;
			// Example: VirtualScreenSize 960×640 on a 1920×1280 screen gives a scale of 0.5 on
			// both axes.
			this.mNowScreenRate = new Vector2(this.VirtualScreenSize.x / (float)Screen.width, this.VirtualScreenSize.y / (float)Screen.height);
		}
		if (touchCount == 2)
		{
			Touch touch = Input.GetTouch(0);
			Touch touch2 = Input.GetTouch(1);
			// Uses the unscaled screen size from Start, so the center stays in real pixels.
			this.mCenterPos = new Vector2((touch.position.x + touch2.position.x) / 2f - this.mScreenSize.x / 2f, (touch.position.y + touch2.position.y) / 2f - this.mScreenSize.y / 2f);
			Vector2 vector;
			Vector2 position = touch.position;
			vector = new Vector2(position.x * this.mNowScreenRate.x, position.y * this.mNowScreenRate.y);
			Vector2 vector2;
			position = touch2.position;
			vector2 = new Vector2(position.x * this.mNowScreenRate.x, position.y * this.mNowScreenRate.y);
			this.mOldLength = this.mLength;
			// The midpoint at the first pinch frame is kept as firstCenter until the pinch ends.
			if (!this.mPinchStartFlag)
			{
				this.mFirstCenterPos = new Vector2(this.mCenterPos.x, this.mCenterPos.y);
				if (this._onPinchStart != null)
				{
					this._onPinchStart();
				}
				this.mPinchStartFlag = true;
			}
			float num = vector2.x - vector.x;
			float num2 = vector2.y - vector.y;
			this.mLength = num * num + num2 * num2;
			// On the first pinch frame mOldLength is 0, so a gesture is reported only from the
			// second frame on.
			if (this.mOldLength > 0f)
			{
				this.GetPinchGesture();
			}
		}
		else
		{
			// Zero, one or three or more touches all end the pinch and reset both lengths, so a
			// later pinch starts fresh.
			this.mLength = 0f;
			this.mOldLength = 0f;
			if (this.mPinchStartFlag)
			{
				if (this._onPinchEnd != null)
				{
					this._onPinchEnd();
				}
				this.mPinchStartFlag = false;
			}
		}
	}

	private void GetPinchGesture()
	{
		// Example: distance goes from 100 to 103 virtual units with deltaTime 0.02. The factor is
		// 1000 / 20 = 50, so the handler receives 3 × 50 = 150.
		float num = this.StandardTime / (this.mDeltaTime * 1000f);
		float num2 = (Mathf.Sqrt(this.mLength) - Mathf.Sqrt(this.mOldLength)) * num;
		// Changes smaller than 1e-5 in either direction are dropped, so a still pinch raises no
		// event.
		if (num2 < 1E-05f && num2 > -1E-05f)
		{
			return;
		}
		if (this._onPinchGesture != null)
		{
			this._onPinchGesture(num2);
		}
	}
}
