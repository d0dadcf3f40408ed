/*
 * Fade veil that tweens this object's alpha: OnFadeIn goes from opaque down to 0.01 and OnFadeOut
 * from 0.01 up to opaque. Each coroutine polls a flag until the tween's finish callback sets it.
 * During fade-out a loading indicator appears after two seconds unless tips are already showing.
 * ShowTips shows a random localized tip and also stores it in CommonManager's next-scene
 * parameters.
 */
using UnityEngine;
using System.Collections;

namespace Obnedor {
	public class NormalFade : FadeVeilBase
	{

		[SerializeField]
		private UITexture texture;
		[SerializeField]
		private UILabel tipsLabel;
		[SerializeField]
		private GameObject tips;
		[SerializeField]
		private UISprite logo;
		[SerializeField]
		private GameObject dataLoading;

		[SerializeField]
		private Color32 color = Color.black;
		[SerializeField]
		private float speed = 3.00f;

		private const int MAX_TIPS_COUNT = 29;

		public override void OnAwake()
		{
			//画面を覆うために必要な色を指定して下さい

			//とりあえず黒をセット
			texture.color = color;
			logo.spriteName = "common_title_rogo_shanghai_jp";

		}

		protected override IEnumerator OnFadeIn()
		{
			
			texture.alpha = 1.00f;
			bool isFinish = false;
			TweenAlpha ta = TweenAlpha.Begin(this.gameObject, speed, 0.01f);
			EventDelegate.Add(ta.onFinished, new EventDelegate.Callback(LambdaCallback.Create(this.gameObject, ()=>{
				isFinish = true;

			}).Exec));
			while(!isFinish){
				// Yields one frame at a time, so a caller running this coroutine waits until the
				// tween ends.
				yield return null;
			}
		}
	
		protected override IEnumerator OnFadeOut()
		{
			texture.alpha = 0.01f;
			bool isFinish = false;

			TweenAlpha ta = TweenAlpha.Begin(this.gameObject, speed, 1.0f);
			EventDelegate.Add(ta.onFinished, new EventDelegate.Callback(LambdaCallback.Create(this.gameObject, ()=>{
				isFinish = true;
				
			}).Exec));
			//ローディング
			StartCoroutine(ShowLoadingLabel());
			while(!isFinish){
				yield return null;
			}
		}

		public void ShowTips(){
			tips.SetActive(true);
			// Random.Range with ints excludes the maximum, so num runs from 0 to 28 and the key
			// gets two digits, e.g. tips_07.
			int num = Random.Range(0, MAX_TIPS_COUNT);
			string t = Localization.Get(string.Format("tips_{0:D2}", num));
			tipsLabel.text = t;

			CommonManager cm = CommonManager.GetInstance();
			cm.nextSceneParm.Add(NextSceneParamKey.Tips, t);
		}

		private IEnumerator ShowLoadingLabel(){

			yield return new WaitForSeconds(2);

			// Tips shown first take precedence, so the loading indicator stays hidden.
			if(tips.activeSelf){ 
				yield break;
			}

			dataLoading.SetActive(true);
		}
	}
}
