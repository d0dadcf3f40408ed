using Obnedor;
using UnityEngine;
using Xunit;

namespace Shanghai.Tests
{
	public class NguiJobTests
	{
		// The lit line grows through its scale tween once PlayLightAnim enables it, and the finish
		// handler runs once when the tween ends.
		[Fact]
		public void StageLineLightGrowsAndReportsItsEnd()
		{
			TestWorld.Start();
			var line = Object.Instantiate(Resources.Load<GameObject>("Test/StageLine")).GetComponent<StageLine>();
			line.From = new GameObject("From").transform;
			line.To = new GameObject("To").transform;
			line.To.localPosition = new Vector3(300f, 0f, 0f);
			int ended = 0;
			line.OnFinishAnimation = () => ended++;
			line.InitAnim();
			line.PlayLightAnim();
			var front = line.transform.Find("Front");
			Player.RunFrame(0.1f);
			Player.RunFrame(0.1f);
			Assert.Equal(0.4f, front.localScale.x, 3);
			Assert.Equal(3f, line.transform.localScale.x, 3);
			Assert.Equal(0, ended);
			for (int i = 0; i < 10; i++) Player.RunFrame(0.1f);
			Assert.Equal(1f, front.localScale.x);
			Assert.Equal(1, ended);
			Assert.False(front.GetComponent<TweenScale>().enabled);
		}

		// The count starts when the fade-in tween's finish event (bound in the prefab) calls
		// FinishAnimation, climbs, and ends on MaxCount with one finish event.
		[Fact]
		public void CountUpLabelCountsAfterItsFadeAndEnds()
		{
			TestWorld.Start();
			var counter = Object.Instantiate(Resources.Load<GameObject>("Test/CountUpLabel")).GetComponent<CountUpLabel>();
			var label = counter.GetComponent<UILabel>();
			counter.MaxCount = 1000;
			int finished = 0;
			counter.FinishCountUpEvent = () => finished++;
			counter.PlayAnimation();
			for (int i = 0; i < 3; i++) Player.RunFrame(0.1f);
			Assert.Equal(0.6f, label.alpha, 3);
			Assert.Equal("", label.text);
			for (int i = 0; i < 4; i++) Player.RunFrame(0.1f);
			Assert.Equal(1f, label.alpha);
			Assert.InRange(int.Parse(label.text), 1, 999);
			for (int i = 0; i < 10; i++) Player.RunFrame(0.1f);
			Assert.Equal("1000", label.text);
			Assert.Equal(1, finished);
		}

		// The score fades after its tween's delay, on real time even while the game is paused, and
		// the popup ends (callback, then destroyed) once the fade has finished.
		[Fact]
		public void ArrivalScoreEndsWhenItsFadeFinishes()
		{
			TestWorld.Start();
			Time.timeScale = 0f;
			var score = Object.Instantiate(Resources.Load<GameObject>("Test/ArrivalScore")).GetComponent<ArrivalScore>();
			var label = score.GetComponent<UILabel>();
			int ended = 0;
			score.Score = 1200;
			score.OnFinishAnim = () => ended++;
			Assert.Equal("1200", label.text);
			for (int i = 0; i < 5; i++) Player.RunFrame(0.1f);
			Assert.Equal(1f, label.alpha);
			for (int i = 0; i < 5; i++) Player.RunFrame(0.1f);
			Assert.Equal(0.5f, label.alpha, 3);
			Assert.Equal(0, ended);
			for (int i = 0; i < 8; i++) Player.RunFrame(0.1f);
			Assert.Equal(1, ended);
			Assert.True(score == null);
		}

		// The current round's marker blinks: its alpha goes to 0.3 and back every 0.3 s, forever.
		[Fact]
		public void CurrentPrefectureBlinks()
		{
			TestWorld.Start();
			var view = new GameObject("Prefecture").AddComponent<PrefectureView>();
			view.Round = 3;
			view.Show(true, null);
			var sprite = view.GetComponent<UISprite>();
			Assert.Equal("small_03", sprite.spriteName);
			for (int i = 0; i < 3; i++) Player.RunFrame(0.1f);
			Assert.Equal(0.3f, sprite.alpha, 2);
			for (int i = 0; i < 2; i++) Player.RunFrame(0.1f);
			Assert.Equal(0.767f, sprite.alpha, 2);
			Assert.True(view.GetComponent<TweenAlpha>().enabled);
		}

		// A label shows its key's text in the selected language (Resources/Localization.txt) and
		// follows a language change; an unknown key shows the key.
		[Fact]
		public void LocalizedLabelFollowsKeyAndLanguage()
		{
			TestWorld.Start();
			Localization.language = "Japanese";
			var label = new GameObject("Body").AddComponent<UILabel>();
			label.gameObject.AddComponent<UILocalize>();
			NGUIUtility.SetLocalizeKey(label, "popup_yes");
			Assert.Equal("はい", label.text);
			Localization.language = "English";
			Assert.Equal("Yes", label.text);
			NGUIUtility.SetLocalizeKey(label, "indicator_time_outed_1");
			Assert.Equal("The connection timed out.\nCheck your network, then try again.", label.text);
			Localization.language = "Japanese";
			Assert.Equal("通信がタイムアウトしました。\n通信環境を確認して、もう一度お試しください。", label.text);
			NGUIUtility.SetLocalizeKey(label, "no_such_key");
			Assert.Equal("no_such_key", label.text);
		}

		// A one-click-only check box takes the first tap (it turns over) and none after it.
		[Fact]
		public void OneClickOnlyButtonTakesOneTap()
		{
			TestWorld.Start();
			var box = new GameObject("CheckBox");
			var collider = box.AddComponent<BoxCollider>();
			var toggle = box.AddComponent<UIToggle>();
			box.AddComponent<UIButtonOneClickOnly>();
			Player.RunFrame(0.1f);
			UICamera.Tap(box);
			Assert.True(toggle.value);
			Assert.False(collider.enabled);
			UICamera.Tap(box);
			Assert.True(toggle.value);
		}
	}
}
