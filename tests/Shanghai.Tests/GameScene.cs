using System;
using System.Linq;
using System.Threading;
using Obnedor;
using ShanghaiLib;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Shanghai.Tests
{
	/// <summary>
	/// Test helper for the game screens: opens the plainest engine scene of a screen
	/// (Resources/Test/Scenes/&lt;name&gt;: its manager and what its fields bind), taps and plays.
	/// </summary>
	static class GameScene
	{
		// Loads the scene of that name, as the player does on a scene change, with the 2D
		// background (the engine's additive scenes, the 3D ones, come empty).
		public static T Open<T>(string name) where T : SceneBase
		{
			OptionManager.Instance.Is3dView = false;
			RegisterScene(10, name);
			SceneManager.LoadScene(name);
			RunUntil(() => Find<T>() != null);
			return Find<T>();
		}

		// Builds the scene of that name, when it is loaded, from its plain test scene.
		public static void RegisterScene(int index, string name)
		{
			Player.RegisterScene(index, name, () => UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Test/Scenes/" + name)));
		}

		// Runs frames at 30 fps until the condition holds (the server answers on its own thread).
		public static void RunUntil(Func<bool> condition)
		{
			for (int i = 0; i < 1200 && !condition(); i++)
			{
				Player.RunFrame(1f / 30f);
				Thread.Sleep(1);
			}
			Assert.True(condition());
		}

		// Sends one main_status "set" through CommunicationUtil and stores the reply, as a purchase
		// or a reward would.
		public static ShanghaiStatus SetOnServer(string key, int value)
		{
			bool done = false;
			CommunicationUtil.MainStatus(result => {
				UserDataUtil.GetShanghaiStatus().SetMainStatus(new MainStatus(result));
				done = true;
			}, CommunicationUtil.CreateParam(new System.Collections.Generic.Dictionary<string, object> { { key, value } }));
			RunUntil(() => done);
			return UserDataUtil.GetShanghaiStatus();
		}

		// The status as the server has it, stored as the game stores it.
		public static ShanghaiStatus FetchStatus()
		{
			bool done = false;
			CommunicationUtil.CallGetMainStatus(() => done = true);
			RunUntil(() => done);
			return UserDataUtil.GetShanghaiStatus();
		}

		// Marks stages 1 to stage of the area cleared on the server (the debug call) and stores the
		// status it then answers.
		public static void ClearStages(int area, int stage)
		{
			bool done = false;
			Renvotor.DebugTool.SendStageClear(false, area, stage, () => done = true);
			RunUntil(() => done);
			FetchStatus();
		}

		// A request of another player's device (by its uuid) to the server; the reply's text.
		public static string Post(ServerScope scope, string code, string uuid, string param = "")
		{
			using (var http = new System.Net.Http.HttpClient())
			{
				var body = new System.Net.Http.StringContent("uuid=" + uuid + "&appver=1.0.0" + param, System.Text.Encoding.UTF8);
				return http.PostAsync("http://127.0.0.1:" + scope.Server.Port + "/" + code, body).Result.Content.ReadAsStringAsync().Result;
			}
		}

		// Another player's device (by its uuid) enters this player's invite code: each of the two
		// gets a present of a crystal.
		public static void InvitedBy(ServerScope scope, string uuid, string inviteCode)
		{
			Assert.Contains("\"2000\"", Post(scope, "main_invite", uuid, "&invite_code=" + inviteCode));
		}

		public static T Find<T>() where T : UnityEngine.Object
		{
			return UnityEngine.Object.FindObjectOfType<T>();
		}

		public static bool Shown(string name)
		{
			return UnityEngine.Object.FindObjectsOfType<Transform>().Any(t => t.name == name);
		}

		// Taps the active object of that name, as NGUI's UICamera does, once it is shown (a frame
		// on, at the earliest).
		public static void Tap(string name)
		{
			Player.RunFrame(1f / 30f);
			RunUntil(() => Shown(name));
			UICamera.Tap(UnityEngine.Object.FindObjectsOfType<Transform>().Last(t => t.name == name).gameObject);
		}

		// Taps the object of that name inside the given popup or view once it is shown there (a
		// popup below may show one of the same name).
		public static void Tap(Component within, string name)
		{
			Player.RunFrame(1f / 30f);
			RunUntil(() => within.GetComponentsInChildren<Transform>().Any(t => t.name == name));
			UICamera.Tap(within.GetComponentsInChildren<Transform>().Last(t => t.name == name).gameObject);
		}

		static void Tap(ShanghaiSceneBase scene, SeltaroObject seltaro)
		{
			UICamera.Tap(scene.hdoList.First(h => h.seltaroObject == seltaro).gameObject);
		}

		// Takes the dealt board's pairs in the order of its solution, a tap on each tile.
		public static void ClearBoard(ShanghaiSceneBase scene)
		{
			foreach (var seltaro in scene.GetComponentInChildren<GameParameterBase>().AutoPlayList.ToList())
			{
				Tap(scene, seltaro);
			}
		}

		// Gives every tile a face of its own but two free ones, and takes those two: no free tiles
		// match any more, the board is deadlocked.
		public static void TakePairIntoDeadlock(ShanghaiSceneBase scene)
		{
			var tiles = scene.sm.seltaroList;
			for (int i = 0; i < tiles.Count; i++)
			{
				tiles[i].type = new SeltaroType(SeltaroTypeCategory.Undefined, (ushort)(100 + i));
			}
			var free = scene.sm.getSelectableSeltaroList(true);
			free[1].type = free[0].type;
			Tap(scene, free[0]);
			Tap(scene, free[1]);
		}
	}
}
