/*
 * Fade veil whose fade-in clears the texture at once. Its fade-out tweens this object's alpha from
 * 0.01 to opaque over speed seconds and waits for the tween's finish callback.
 */
using UnityEngine;
using System.Collections;

namespace Obnedor {
	public class Normal_NowFade : FadeVeilBase
	{

		[SerializeField]
		private UITexture texture;

		[SerializeField]
		private Color32 color = Color.black;
		[SerializeField]
		private float speed = 3.00f;


		public override void OnAwake()
		{
			//画面を覆うために必要な色を指定して下さい

			//とりあえず黒をセット
			texture.color = color;
		}

		protected override IEnumerator OnFadeIn()
		{
			
			texture.alpha = 0.00f;
			yield break;
		}
		
		protected override IEnumerator OnFadeOut()
		{
			texture.alpha = 0.01f;
			bool isFinish = false;
			
			TweenAlpha ta = TweenAlpha.Begin(this.gameObject, speed, 1.0f);
			// The trailing true passed to EventDelegate.Add makes the callback one-shot, so it is
			// removed after it fires once.
			EventDelegate.Add(ta.onFinished, new EventDelegate.Callback(LambdaCallback.Create(this.gameObject, ()=>{
				isFinish = true;
				
			}).Exec), true);

			while(!isFinish){
				yield return null;
			}
		}

	}
}
