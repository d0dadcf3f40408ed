using System.Linq;
using Obnedor;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Shanghai.Tests
{
	public class EngineJobTests
	{
		// The prefab's "#Range" and "#Stars" bind the manager to its own children; an instance's
		// manager launches the instance's stars, and the prefab stays as read.
		[Fact]
		public void PrefabInstanceLaunchesItsOwnStars()
		{
			TestWorld.Start();
			UnityEngine.Random.InitState(7);
			var prefab = Resources.Load<GameObject>("Test/ShootingStars");
			var instance = Object.Instantiate(prefab);
			for (int i = 0; i < 120; i++) Player.RunFrame(1f / 30f);
			Assert.Contains(instance.GetComponentsInChildren<Star>(), s => s.transform.localPosition.y < 0f);
			Assert.All(prefab.GetComponentsInChildren<Star>(true), s => Assert.Equal(Vector3.zero, s.transform.localPosition));
			Assert.Null(Resources.Load<GameObject>("Test/NoSuchPrefab"));
		}

		// A setting stored before the app quit is read back from the PlayerPrefs file after a restart.
		[Fact]
		public void StoredSettingSurvivesRestart()
		{
			TestWorld.Start();
			PlayerPrefsManager.SetPurchaseStage(25);
			Application.Quit();
			Player.Reset();
			Assert.Equal(25, PlayerPrefsManager.GetPurchaseStage());
		}

		// A single scene load keeps SetDontDestroyed objects, destroys the rest and runs the new
		// scene's builder; a scene with no builder is reported to the host.
		[Fact]
		public void SceneChangeKeepsDontDestroyedObjects()
		{
			TestWorld.Start();
			Player.RegisterScene(0, "Logo", () =>
			{
				new GameObject("Keeper").AddComponent<SetDontDestroyed>();
				new GameObject("LogoOnly");
			});
			Player.RegisterScene(1, "Title", () => new GameObject("TitleRoot"));
			SceneManager.LoadScene(0);
			Player.RunFrame(0.1f);
			var keeper = GameObject.Find("Keeper");
			var logoOnly = GameObject.Find("LogoOnly");
			var load = SceneManager.LoadSceneAsync("Title");
			Assert.False(load.isDone);
			Player.RunFrame(0.1f);
			Assert.True(load.isDone);
			Assert.True(keeper != null);
			Assert.True(logoOnly == null);
			Assert.NotNull(GameObject.Find("TitleRoot"));
			Assert.Equal("Title", SceneManager.GetActiveScene().name);
			SceneManager.LoadScene("ns_bg_a_all", LoadSceneMode.Additive);
			Player.RunFrame(0.1f);
			Assert.NotNull(GameObject.Find("TitleRoot"));
			Assert.Null(Player.lastSceneWithoutBuilder);
			SceneManager.LoadScene("Shanghai");
			Player.RunFrame(0.1f);
			Assert.Equal("Shanghai", Player.lastSceneWithoutBuilder);
			Assert.Null(GameObject.Find("TitleRoot"));
		}
	}
}
