/*
 * Adds a left button with its own label and close callback to SimplePopup.
 */
using UnityEngine;

namespace Obnedor
{
	public class SimpleTwoButtonPopup :SimplePopup
	{
		[SerializeField] protected UILabel leftButtonLabel;
		public string LeftButton {
			get { return leftButtonLabel.text; }
			set { leftButtonLabel.text = value; }
		}
		public System.Action OnLeftButtonCloseFinish {
			get;
			set;
		}
		
		/// <summary>
		/// Works like OnClose but fires OnLeftButtonCloseFinish. It relies on the window field,
		/// which Start fills in, so it must not be called before Start has run.
		/// </summary>
		public virtual void OnClickLeftButton(){
			if (contents != null) {
				contents.SetActive (false);
			}
			RestoreManualTouchEffect ();
			window.onCloseFinish += delegate(GameObject obj) {
				if (OnLeftButtonCloseFinish != null) {
					OnLeftButtonCloseFinish ();
				}
			};
			window.Close ();
		}
	}
}
