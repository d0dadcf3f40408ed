using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using Obnedor;
using ShanghaiLib;
using UnityEngine;
using Xunit;

namespace Shanghai.Tests
{
	/// <summary>
	/// Test helper: the plainest engine scene for a game screen. It puts the scene manager and the
	/// components its serialized fields name on one GameObject, as the engine scene would, and binds
	/// them by field name.
	/// </summary>
	static class GameScene
	{
		public static void Bind(object target, string field, object value)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (f != null)
				{
					f.SetValue(target, value);
					return;
				}
			}
			throw new MissingFieldException(target.GetType().Name, field);
		}

		public static T Child<T>(Component parent, string name) where T : Component
		{
			var go = new GameObject(name);
			go.transform.parent = parent.transform;
			return go.AddComponent<T>();
		}

		/// <summary>
		/// A board screen: the manager T with the mode's parameter and controllers (types in the order
		/// parameter, round start, background, score, tile view) and the objects they bind.
		/// </summary>
		public static T Board<T>(params Type[] parts) where T : ShanghaiSceneBase
		{
			// The 2D background, as the engine's additive scenes (the 3D ones) come empty.
			OptionManager.Instance.Is3dView = false;
			var scene = new GameObject("SceneManager").AddComponent<T>();
			var parameter = (GameParameterBase)scene.gameObject.AddComponent(parts[0]);
			parameter.SeltaroRootPanel = Child<UIPanel>(scene, "SeltaroRoot").gameObject;
			parameter.ScoreRootPanel = Child<UIPanel>(scene, "ScoreRoot").gameObject;
			Bind(scene, "gameParameter", parameter);
			Bind(scene, "gcRoundStart", scene.gameObject.AddComponent(parts[1]));
			var background = scene.gameObject.AddComponent(parts[2]);
			Bind(background, "Background", Child<UITexture>(scene, "Background"));
			Bind(scene, "gcLoadModelBGBase", background);
			Bind(scene, "gcScore", scene.gameObject.AddComponent(parts[3]));
			var view = scene.gameObject.AddComponent(parts[4]);
			Bind(view, "SkipCollider", new GameObject("SkipCollider"));
			Bind(scene, "gcShowSeltaroView", view);
			Bind(scene, "gcLoadNewMat", scene.gameObject.AddComponent<GameControllerLoadNewMat>());
			Bind(scene, "gcArrivalScore", scene.gameObject.AddComponent<GameControllerArrivalScore>());
			var effect = scene.gameObject.AddComponent<GameControllerSeltaroDisappearanceEffect>();
			Bind(effect, "effectBase", new[] { new GameObject("Effect", typeof(SpriteAnimationOnComplete)) });
			Bind(scene, "gcSeltaroDisappearanceEffect", effect);
			Bind(scene, "gameSE", new AudioClip[1]);
			Bind(scene, "HidenCollider", new GameObject("HidenCollider"));
			Bind(scene, "GameOverFadeOut", Child<UITexture>(scene, "GameOverFadeOut"));
			Bind(scene, "hintButtonLabel", Child<UICustomFontLabel>(scene, "HintLabel"));
			Bind(scene, "undoButtonLabel", Child<UICustomFontLabel>(scene, "UndoLabel"));
			return scene;
		}

		/// <summary>
		/// The normal stages' board screen. Its own UI comes from Resources/Test/MainGameUI, whose
		/// children are named for the manager's (or its parameter's) fields that they fill.
		/// </summary>
		public static ShanghaiSceneManager Constellation()
		{
			var scene = Board<ShanghaiSceneManager>(typeof(GameParameterConstellation), typeof(GameControllerRoundStart),
				typeof(GameControllerLoadModelBGConstellation), typeof(GameControllerScore), typeof(GameControllerShowSeltaroView));
			Bind(scene.GetComponent<GameControllerLoadModelBGConstellation>(), "ScoreActivity", new GameObject("ScoreActivity"));
			var parameter = scene.GetComponent<GameParameterBase>();
			var ui = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Test/MainGameUI"));
			foreach (Transform child in ui.transform)
			{
				object target = child.name == "AutoPlayManager" ? parameter : scene;
				FieldInfo field = null;
				for (Type t = target.GetType(); field == null; t = t.BaseType)
				{
					field = t.GetField(child.name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				}
				field.SetValue(target, field.FieldType == typeof(GameObject) ? (object)child.gameObject : child.GetComponent(field.FieldType));
			}
			return scene;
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

		// Takes the dealt board's pairs in the order of its solution, a tap on each tile.
		public static void ClearBoard(ShanghaiSceneBase scene)
		{
			foreach (var seltaro in scene.GetComponent<GameParameterBase>().AutoPlayList.ToList())
			{
				UICamera.Tap(scene.hdoList.First(h => h.seltaroObject == seltaro).gameObject);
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
			UICamera.Tap(scene.hdoList.First(h => h.seltaroObject == free[0]).gameObject);
			UICamera.Tap(scene.hdoList.First(h => h.seltaroObject == free[1]).gameObject);
		}
	}
}
