/*
 * Shows an area icon as locked or selectable and routes presses. OnIcon stores the flag that
 * OnMessage reads, and OnMessage either calls onPress or shows an information popup.
 */
using UnityEngine;
using Obnedor;
using Shanghai;

public class AreaIconCotrol : MonoBehaviour {
	
	[SerializeField]
	private GameObject Lock;

	[SerializeField]
	private UISprite AreaImage;

	public  InputCallback			onPress = null;

	public SELECTED_AREA            MyArea;

	bool flag;

	private Color COLOR_LOCK = new Color(0.5f, 0.5f, 0.5f);

	public delegate bool InputCallback(AreaIconCotrol obj);

	// Use this for initialization
	void Start () {
	
	}

	public void OnIcon(bool on, string msg)
	{
		flag = on;		
		// Passing true leaves Lock and the color unchanged.
		if (!flag) {
			Lock.SetActive (true);
			AreaImage.color = COLOR_LOCK;
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void OnMessage() {
		if (flag) 
		{	
			onPress(this);
		} else {
			bool isHard = CommonManager.GetInstance().IsHard;
			var popup = PopupUtil.CreatePopup<SimplePopup>(true, true);
			popup.Title = "INFORMATION";
			// The key ends in 1 in hard mode and in 0 otherwise, for example
			// popup_non_select_area_1.
			popup.Body = Localization.Get("popup_non_select_area_" + (isHard ? "1" : "0"));
			popup.SpacingY = 18;
		}
	}
}
