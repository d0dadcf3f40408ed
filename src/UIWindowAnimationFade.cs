/*
 * Window animation that fades a UIBase's alpha. Initialize makes it invisible, and the open and
 * close coroutines fade it to 1 or to 0 over duration, yielding once per frame until the fade
 * callback reports completion.
 */
using UnityEngine;
using System.Collections;
using Obnedor;

public class UIWindowAnimationFade : WindowAnimationBase {

	[SerializeField]
	UIBase	ui;

	[SerializeField]
	float	duration = 0.2f;

	public override void Initialize()
	{
		ui.alpha = 0f;
	}

	public override IEnumerator OpenAnimation()
	{

		var	finish = false;
		ui.Fade(1f, duration, 0f, () => { finish = true; });

		while (!finish) {
			yield return null;
		}

		yield break;
	}

	public override IEnumerator CloseAnimation()
	{
		var	finish = false;
		ui.Fade(0f, duration, 0f, () => { finish = true; });

		while (!finish) {
			yield return null;
		}

		yield break;
	}

}
