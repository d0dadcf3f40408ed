using System.Collections.Generic;
using System.IO;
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

		// A main_status reply as the client decodes it (numbers as long or double, one as text)
		// fills the status; optional keys that are absent leave their defaults.
		[Fact]
		public void MainStatusReadsAReply()
		{
			var reply = (Dictionary<string, object>)MiniJSON.Json.Deserialize(
				"{\"member\":1024,\"nickname\":\"Hoshi\",\"heart\":5,\"crystal\":\"12\",\"crystal_paid\":2,\"crystal_free\":10," +
				"\"piece_crystal\":7,\"invite_code\":\"ABCDEFGHIJK\",\"invited_count\":0,\"invitee\":0," +
				"\"last_login_time\":\"2016-04-01 09:00:00\",\"next_heart_remaining_time\":1799.6,\"ex_point\":340," +
				"\"max_area\":2,\"max_stage\":105,\"new_list\":1,\"init_flg\":0,\"loginbonus\":0,\"use_questionnaire\":\"true\"}");
			var status = new MainStatus();
			status.SetData(reply);
			Assert.Equal(1024, status.Member);
			Assert.Equal("Hoshi", status.Nickname);
			Assert.Equal(12, status.Crystal);
			Assert.Equal(1799, status.NextHeartRemainingTime);
			Assert.Equal(105, status.MaxStage);
			Assert.Equal(1, status.NewList);
			Assert.True(status.UseQuestionnaire);
			Assert.Equal(0, status.MaxAreaHard);
			Assert.Equal(0, status.ChargeListCount);
			Assert.Equal("0.0.0", status.PrevAppVer);
		}

		// The stage map's constellation art comes from an area bundle. One not on the device (and
		// not to be downloaded) fails at once, so the map goes on with what it has; one whose file
		// is there but holds no such texture answers on a later frame with null, once, through the
		// last texture's callback.
		[Fact]
		public void ConstellationArtReportsAMissingBundle()
		{
			TestWorld.Start();
			Shanghai.ResourceManager.assetBundleAutoCaching = false;
			var bg = new GameObject("Bg").AddComponent<ConstellationBg>();
			for (int i = 1; i <= 5; i++)
			{
				var texture = new GameObject("Texture" + i);
				texture.transform.parent = bg.transform;
				texture.AddComponent<UITexture>();
			}
			int done = 0;
			bg.SetTextures(3, () => done++);
			Assert.Equal(1, done);

			string folder = Path.Combine(Application.persistentDataPath, "AssetBundles");
			Directory.CreateDirectory(folder);
			File.WriteAllBytes(Path.Combine(folder, "area_bg_03.unity3d"), new byte[] { 1, 2, 3 });
			done = 0;
			bg.SetTextures(3, () => done++);
			Assert.Equal(0, done);
			for (int i = 0; i < 1200 && done == 0; i++)
			{
				Player.RunFrame(0.02f);
				System.Threading.Thread.Sleep(2);
			}
			for (int i = 0; i < 10; i++) Player.RunFrame(0.02f);
			Assert.Equal(1, done);
			Assert.Null(bg.transform.Find("Texture5").GetComponent<UITexture>().mainTexture);
			Assert.False(Shanghai.AssetBundleLoader.isLoading);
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
