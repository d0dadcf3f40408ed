// The start: does the Unity player's part for scene 0 ("Logo") and no more. It registers the
// Logo scene's content, loads scene 0 and runs frames at 30 fps, reading typed lines:
//   tap NAME      a tap on the active object of that name (NGUI's OnPress/OnClick)
//   wait SECONDS  the next line waits while the frames go on
//   quit          the application quits
// It stops when the program quits or loads a scene that has no content here. Besides the game's
// own log it prints what the screen shows: each window as it opens (its texts) and closes.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Obnedor;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
	const int FramesPerSecond = 30;

	static int Main()
	{
		Player.RegisterScene(0, "Logo", BuildLogoScene);
		SceneManager.LoadScene(0);

		var lines = new BlockingCollection<string>();
		var reader = new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null) lines.Add(line);
			lines.CompleteAdding();
		});
		reader.IsBackground = true;
		reader.Start();

		int waitFrames = 0;
		var frameTime = TimeSpan.FromSeconds(1.0 / FramesPerSecond);
		while (true)
		{
			DateTime frameStart = DateTime.UtcNow;
			Player.RunFrame(1f / FramesPerSecond);
			ShowWindows();
			if (Player.quitRequested)
			{
				Console.WriteLine("[player] the program quit");
				break;
			}
			if (Player.lastSceneWithoutBuilder != null)
			{
				Console.WriteLine("[player] scene \"{0}\" loaded: it has no content here, stopping", Player.lastSceneWithoutBuilder);
				// The player quits as Unity's does: OnApplicationQuit, then PlayerPrefs are saved.
				Application.Quit();
				break;
			}
			string command;
			if (waitFrames > 0) waitFrames--;
			else if (lines.TryTake(out command)) waitFrames = Run(command.Trim());
			TimeSpan rest = frameTime - (DateTime.UtcNow - frameStart);
			if (rest > TimeSpan.Zero) Thread.Sleep(rest);
		}
		ShowState();
		return 0;
	}

	static readonly Dictionary<UIWindow, string> shownWindows = new Dictionary<UIWindow, string>();

	// Prints each window once its texts show, and again when it has gone.
	static void ShowWindows()
	{
		foreach (UIWindow window in UnityEngine.Object.FindObjectsOfType<UIWindow>())
		{
			if (shownWindows.ContainsKey(window)) continue;
			string[] texts = window.GetComponentsInChildren<UILabel>().Select(l => l.text.Replace("\n", " ")).Where(t => t.Length > 0).ToArray();
			if (texts.Length == 0) continue;
			shownWindows[window] = window.name.Replace("(Clone)", "");
			Console.WriteLine("[screen] {0} opens: {1}", shownWindows[window], string.Join(" | ", texts));
		}
		foreach (UIWindow window in shownWindows.Keys.Where(w => w == null).ToArray())
		{
			Console.WriteLine("[screen] {0} closed", shownWindows[window]);
			shownWindows.Remove(window);
		}
	}

	// What the game stored on this device and got from the server.
	static void ShowState()
	{
		ShanghaiStatus status = UserDataUtil.GetShanghaiStatus();
		Console.WriteLine("[player] stored: member {0}, hearts {1}, crystals {2}, max area {3} stage {4}, first boot {5}; terms accepted {6}, tutorials finished {7}",
			status.MemberId, status.StaminaCnt, status.CrystalCnt, status.MaxArea, status.MaxStage, status.InitFlg,
			PlayerPrefsManager.GetTermsCheck(), PlayerPrefs.GetInt("IsFinishTutorialTitle") == 1);
	}

	// Runs one typed line; gives the number of frames to wait before the next.
	static int Run(string command)
	{
		string[] parts = command.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length == 0) return 0;
		float seconds;
		switch (parts[0])
		{
			case "tap":
				if (parts.Length == 2) Tap(parts[1].Trim());
				else Console.WriteLine("[player] tap NAME");
				return 0;
			case "wait":
				if (parts.Length == 2 && float.TryParse(parts[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds))
					return (int)Math.Round(seconds * FramesPerSecond);
				Console.WriteLine("[player] wait SECONDS");
				return 0;
			case "quit":
				Application.Quit();
				return 0;
			default:
				Console.WriteLine("[player] unknown command \"{0}\" (tap NAME, wait SECONDS, quit)", parts[0]);
				return 0;
		}
	}

	// The newest active object of that name gets the tap, as NGUI's UICamera sends it.
	static void Tap(string name)
	{
		Transform[] active = UnityEngine.Object.FindObjectsOfType<Transform>();
		Transform target = active.LastOrDefault(t => t.name == name);
		if (target == null)
		{
			var tappable = active.Where(t => t.GetComponent<Collider>() != null || t.gameObject == UICamera.fallThrough).Select(t => t.name).Distinct();
			Console.WriteLine("[player] no active object \"{0}\"; tappable: {1}", name, string.Join(", ", tappable));
			return;
		}
		Console.WriteLine("[player] tap {0}", PathOf(target));
		UICamera.Tap(target.gameObject);
	}

	static string PathOf(Transform t)
	{
		return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
	}

	// Scene 0: the scene manager (LogoSceneManager brings FirstBoot and ResourceUnloader) and
	// blank placeholders for the scene art it binds: the logo's tween, the trademark and the
	// skip label, both hidden until the logo plays. The end of the logo's tween and of the
	// trademark's (which plays once the trademark shows) call the manager, as the scene's
	// animations do; taps only skip them.
	public static void BuildLogoScene()
	{
		UITweener logoTween = new GameObject("LogoAnimation").AddComponent<TweenAlpha>();
		logoTween.enabled = false;
		var trademark = new GameObject("Trademark");
		trademark.SetActive(false);
		UITweener trademarkTween = trademark.AddComponent<TweenAlpha>();
		var skipLabel = new GameObject("SkipLabel");
		skipLabel.SetActive(false);

		var manager = new GameObject("Logo").AddComponent<LogoSceneManager>();
		EventDelegate.Add(logoTween.onFinished, manager.OnFinishLogoAnimation);
		EventDelegate.Add(trademarkTween.onFinished, manager.OnFinishTrademarkAnimation);
		Bind(manager, "logoTween", logoTween);
		Bind(manager, "trademark", trademark);
		Bind(manager, "skipLabel", skipLabel);
	}

	// Sets a serialized field, as loading the scene does.
	static void Bind(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}
}
