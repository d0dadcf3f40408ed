/*
 * Adds a second body label with the same set of accessors as the first one in SimplePopup.
 */
using UnityEngine;

namespace Obnedor
{
	public class SimpleTwoRowPopup :SimplePopup
	{
		[SerializeField] protected UILabel bodyLabel2;

		public string Body2 {
			get{ return bodyLabel2.text;}
			set{ bodyLabel2.text = value;}
		}

		/// <summary>
		/// Expects a localization key and stores the looked-up text.
		/// </summary>
		public string BodyKey2 {
			set{ bodyLabel2.text = Localization.Get(value);}
		}

		public int BodyWidth2 {
			get {
				return bodyLabel2.width;
			}
			set {
				bodyLabel2.width = value;
			}
		}

		public int SpacingY2 {
			get {
				return bodyLabel2.spacingY;
			}
			set {
				bodyLabel2.spacingY = value;
			}
		}
		
		public Color Color2 {
			get {
				return bodyLabel2.color;
			}
			set {
				bodyLabel2.color = value;
			}
		}
		
		/// <summary>
		/// Only the y coordinate changes; x and z keep their current values.
		/// </summary>
		public float PosY2 {
			get {
				return bodyLabel2.transform.localPosition.y;
			}
			set {
				Vector3 pos = bodyLabel2.transform.localPosition;
				pos.y = value;
				bodyLabel2.transform.localPosition = pos;
			}
		}
		
		public int FontSize2 {
			get {
				return bodyLabel2.fontSize;
			}
			set {
				bodyLabel2.fontSize = value;
			}
		}
	}
}
