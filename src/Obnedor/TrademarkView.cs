/*
 * Component that only holds two inspector-assigned UISprite references and runs no logic.
 */
using UnityEngine;


namespace Obnedor {
	public class TrademarkView : MonoBehaviour {

		[SerializeField] UISprite titleLogoSprite;
		[SerializeField] UISprite textSprite;

		void Start () {
		}
		
	}
}
