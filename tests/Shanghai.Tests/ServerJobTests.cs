using System;
using System.Collections;
using Obnedor;
using UnityEngine;
using Xunit;

namespace Shanghai.Tests
{
	// Requests through MFRequest to the in-process game server, read with the game's parsers.
	public class ServerJobTests
	{
		static MFRequestData Send(string code, string param)
		{
			var request = MFRequest.AttachRequest(new GameObject("request"));
			bool done = false;
			request.StartCoroutine(Then(request.StartRequest(code, param, MFRequest.ConnectionMode.Normal), () => done = true));
			var watch = System.Diagnostics.Stopwatch.StartNew();
			while (!done && watch.Elapsed.TotalSeconds < 10)
			{
				Player.RunFrame(0.02f);
				System.Threading.Thread.Sleep(2);
			}
			Assert.True(done);
			return request.requestData;
		}

		static IEnumerator Then(IEnumerator routine, Action end)
		{
			yield return routine;
			end();
		}

		static StageInfo.StageData Stage(int area, int stage)
		{
			return new StageInfo(Send("stage_info", "&get=[{\"type\":\"area\",\"value\":" + area + "},{\"type\":\"stage\",\"value\":" + stage + "}]")).StageDataList[0];
		}

		// Unlimited play of a stage costs a crystal: without one the server answers 4119 and
		// changes nothing; with one the stage reads back as purchased.
		[Fact]
		public void UnlimitedPaymentSpendsACrystal()
		{
			using (new ServerScope())
			{
				const string pay = "&set=[{\"type\":\"unlimited_payment\",\"area\":2,\"stage\":3}]";
				Assert.True(Send("main_status", pay).responseCode == "4119");
				Assert.True(Send("main_status", "&set=[{\"type\":\"crystal_free\",\"value\":1}]").responseCode == "2000");
				MFRequestData result = Send("main_status", pay);
				Assert.True(result.responseCode == "2000");
				Assert.Equal(MFRequestErrorType.None, result.errorType);
				Assert.Equal(1, Stage(2, 3).purchased);
				Assert.True(Send("main_status", pay).responseCode == "4119");
			}
		}

		// Each reply sets the running server clock; with the server gone the request fails as
		// NotConnect and no data.
		[Fact]
		public void RepliesSetTheServerClockAndAStoppedServerIsNotConnect()
		{
			using (var scope = new ServerScope())
			{
				var clock = new GameObject("CurrentTimeManager").AddComponent<CurrentTimeManager>();
				Send("user_inquirycode", string.Empty);
				Assert.True(Math.Abs((clock.Current - DateUtil.Now).TotalMinutes) < 1);
				Assert.True(MFRequest.isConnected);

				scope.Server.Stop();
				MFRequestData result = Send("main_status", string.Empty);
				Assert.Equal(MFRequestErrorType.NotConnect, result.errorType);
				Assert.Null(result.data);
				Assert.False(MFRequest.isConnected);
			}
		}
	}
}
