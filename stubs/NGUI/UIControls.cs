// Stands in for NGUI's input controls: UIInput (a text field), UIProgressBar, UISlider and
// UIScrollBar (a value from 0 to 1) and UIToggle (a check box that a click turns over).
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	// The label that shows the text, or the default text while the value is empty.
	public UILabel label;
	[SerializeField] protected string mValue = "";
	[SerializeField] protected string mDefaultText = "";

	public List<EventDelegate> onChange = new List<EventDelegate>();

	public string value
	{
		get { return mValue; }
		set
		{
			if (value == null) value = "";
			if (mValue == value) return;
			mValue = value;
			UpdateLabel();
			EventDelegate.Execute(onChange);
		}
	}

	public string defaultText
	{
		get { return mDefaultText; }
		set { mDefaultText = value ?? ""; UpdateLabel(); }
	}

	void UpdateLabel()
	{
		if (label != null) label.text = string.IsNullOrEmpty(mValue) ? mDefaultText : mValue;
	}
}

public class UIProgressBar : MonoBehaviour
{
	[SerializeField] protected float mValue = 1f;

	public float value { get { return mValue; } set { mValue = Mathf.Clamp01(value); } }

	// Redraws the bar for its value; nothing is drawn here.
	public void ForceUpdate() { }
}

public class UISlider : UIProgressBar { }

public class UIScrollBar : UISlider { }

public class UIToggle : MonoBehaviour
{
	// The state before Start and the one a copy starts with.
	public bool startsActive;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	bool mIsActive;
	bool mStarted;

	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (!mStarted) { startsActive = value; return; }
			if (mIsActive == value) return;
			mIsActive = value;
			EventDelegate.Execute(onChange);
		}
	}

	void Start()
	{
		mIsActive = startsActive;
		mStarted = true;
	}

	void OnClick()
	{
		if (enabled) value = !value;
	}
}
