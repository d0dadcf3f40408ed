using System.Collections.Generic;
using Obnedor;
using UnityEngine;
using UnityEngine.SceneManagement;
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

		// A change loads the scene on a later frame in place of the current one (its objects go,
		// the loader's own survives until done) and then runs onFinished once; an additive load
		// leaves the active scene and its objects alone.
		[Fact]
		public void SceneLoaderChangesTheActiveScene()
		{
			TestWorld.Start();
			Player.RegisterScene(1, "Title", () => new GameObject("TitleRoot"));
			var old = new GameObject("LogoRoot");
			int finished = 0;
			var loader = SceneLoader.Create("Title", SceneLoader.LoadType.Change);
			loader.onFinished += () => finished++;
			Assert.Equal(0, finished);
			for (int i = 0; i < 3; i++) Player.RunFrame(0.1f);
			Assert.Equal("Title", SceneManager.GetActiveScene().name);
			Assert.True(old == null);
			Assert.NotNull(GameObject.Find("TitleRoot"));
			Assert.Equal(1, finished);
			Assert.True(loader == null);

			var bg = SceneLoader.Create("ns_bg_a_all", SceneLoader.LoadType.Additive);
			bg.onFinished += () => finished++;
			for (int i = 0; i < 3; i++) Player.RunFrame(0.1f);
			Assert.Equal(2, finished);
			Assert.Equal("Title", SceneManager.GetActiveScene().name);
			Assert.True(SceneManager.GetSceneByName("ns_bg_a_all").isLoaded);
			Assert.NotNull(GameObject.Find("TitleRoot"));
		}

		// A purchase flag the server sends as text that is no number reads as 0 (not purchased).
		[Fact]
		public void UnreadableNumberReadsAsTheDefault()
		{
			Assert.Equal(1, new ShopIspurchase(new Dictionary<string, object> { { "is_purchase", 1L } }).IsPurchase);
			Assert.Equal(0, new ShopIspurchase(new Dictionary<string, object> { { "is_purchase", "yes" } }).IsPurchase);
			Assert.Equal(0, new ShopIspurchase(new Dictionary<string, object> { { "is_purchase", null } }).IsPurchase);
		}
	}
}
