/*
 * Lets a caller stop the logo's alpha tween and show the sprite at once, fully opaque and plain
 * white.
 */
using UnityEngine;

namespace Obnedor
{
	[RequireComponent(typeof(TweenAlpha))]
	[RequireComponent(typeof(UISprite))]
	public class TitleLogo : MonoBehaviour
	{
		/// <summary>
		/// ロゴのアニメーションを止めて普通に表示する
		/// </summary>
		public void DontPlayAnimation()
		{
			TweenAlpha tweenAlpha = GetComponent<TweenAlpha>();
			UISprite uiSprite = GetComponent<UISprite>();
			tweenAlpha.enabled = false;
			uiSprite.color = Color.white;
		}
	}
}
