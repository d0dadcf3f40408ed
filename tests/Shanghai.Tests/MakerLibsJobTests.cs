using Obnedor;
using UnityEngine;
using Xunit;

namespace Shanghai.Tests
{
	public class MakerLibsJobTests
	{
		// The all-clear window fades in by itself; its button closes it: the window fades out,
		// hands itself to the handlers chained on onCloseFinish, and is destroyed.
		[Fact]
		public void AllClearWindowClosesAndReportsToItsHandlers()
		{
			TestWorld.Start();
			var go = Object.Instantiate(Resources.Load<GameObject>("Test/AllClear"));
			var window = go.GetComponent<UIWindow>();
			var widget = go.GetComponent<UIWidget>();
			int opened = 0;
			GameObject closed = null;
			window.onOpenFinish += g => opened++;
			window.onCloseFinish += g => closed = g;
			Player.RunFrame(0.1f);
			Assert.Equal(0f, widget.alpha);
			for (int i = 0; i < 5; i++) Player.RunFrame(0.1f);
			Assert.Equal(1, opened);
			Assert.Equal(1f, widget.alpha);

			go.GetComponent<AllClear>().onButton();
			Player.RunFrame(0.05f);
			Assert.Null(closed);
			Assert.True(widget.alpha > 0f && widget.alpha < 1f);
			for (int i = 0; i < 5 && closed == null; i++) Player.RunFrame(0.1f);
			Assert.Same(go, closed);
			Assert.Equal(0f, widget.alpha);
			Assert.True(go == null);
		}

		// A held window (IsStopOpen, e.g. while its data loads) stays closed until Play.
		[Fact]
		public void HeldWindowOpensOnlyOnPlay()
		{
			TestWorld.Start();
			var go = Object.Instantiate(Resources.Load<GameObject>("Test/AllClear"));
			var window = go.GetComponent<UIWindow>();
			window.IsStopOpen = true;
			int opened = 0;
			window.onOpenFinish += g => opened++;
			for (int i = 0; i < 5; i++) Player.RunFrame(0.1f);
			Assert.Equal(0, opened);
			Assert.Equal(0f, go.GetComponent<UIWidget>().alpha);
			window.IsStopOpen = false;
			window.Play();
			for (int i = 0; i < 5; i++) Player.RunFrame(0.1f);
			Assert.Equal(1, opened);
			Assert.Equal(1f, go.GetComponent<UIWidget>().alpha);
		}
	}
}
