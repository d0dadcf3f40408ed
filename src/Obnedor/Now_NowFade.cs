/*
 * Fade veil with no visual effect: awake, fade-in and fade-out all finish immediately.
 */
using UnityEngine;
using System.Collections;

namespace Obnedor {
	public class Now_NowFade : FadeVeilBase
	{

		public override void OnAwake()
		{
		}
		
		protected override IEnumerator OnFadeIn()
		{
			yield break;
		}
		
		protected override IEnumerator OnFadeOut()
		{
			yield break;
		}
	}
}
