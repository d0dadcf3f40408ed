using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Obnedor;
using UnityEngine;
using Xunit;
using static Shanghai.Tests.GameScene;

namespace Shanghai.Tests
{
	// The lines of Resources/Localization.txt that the game's screens show.
	public class LocalizationJobTests
	{
		// The folder of Shanghai.sln, above the test's output folder.
		static string RepositoryRoot()
		{
			var dir = new DirectoryInfo(AppContext.BaseDirectory);
			while (!File.Exists(Path.Combine(dir.FullName, "Shanghai.sln"))) dir = dir.Parent;
			return dir.FullName;
		}

		// The invite popup's share button sends friend_invite_message with the player's invite
		// code (given by the server) and the store address formatted in.
		[Fact]
		public void InviteShareTextCarriesTheInviteCode()
		{
			using (var scope = new ServerScope())
			{
				scope.BootCommonManager().SetLocalize();
				bool done = false;
				CommunicationUtil.CallGetMainStatus(() => done = true);
				RunUntil(() => done);
				string code = UserDataUtil.GetShanghaiStatus().InviteCode;
				Assert.False(string.IsNullOrEmpty(code));

				OpenWebPage.Twitter();

				string text = WebUtility.UrlDecode(Player.openedURLs.Last().Split("&text=")[1]);
				Assert.Contains(code, text);
				Assert.Contains("/userguide/store.php", text);
			}
		}

		// Every key that the code asks for as a literal, and every UILocalize key of the shipped
		// prefabs, has its line: none of them shows the raw key.
		[Fact]
		public void EveryKeyOfTheCodeAndPrefabsHasItsLine()
		{
			TestWorld.Start();
			string src = Path.Combine(RepositoryRoot(), "src");
			var keys = Directory.GetFiles(src, "*.cs", SearchOption.AllDirectories)
				.SelectMany(f => Regex.Matches(File.ReadAllText(f), "Localization\\.Get\\s*\\(\\s*\"([^\"]*)\"\\s*\\)"))
				.Concat(Directory.GetFiles(Path.Combine(src, "Resources"), "*.prefab", SearchOption.AllDirectories)
					.SelectMany(f => Regex.Matches(File.ReadAllText(f), "\"type\"\\s*:\\s*\"UILocalize2?\"\\s*,\\s*\"fields\"\\s*:\\s*\\{[^}]*\"key\"\\s*:\\s*\"([^\"]*)\"")))
				.Select(m => m.Groups[1].Value).Distinct().ToList();
			Assert.True(keys.Count > 200);
			var missing = keys.Where(k => Localization.Get(k) == k).ToList();
			Assert.True(missing.Count == 0, "no line: " + string.Join(", ", missing));
		}
	}
}
