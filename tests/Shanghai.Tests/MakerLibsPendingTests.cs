// Issue 6's MainStatus test. MainStatus needs Renvotor.DebugTool, which joins the build only with
// the files that issue 12 mends, so this compiles only with PENDING_MAKERLIBS defined: drop the
// #if once MainStatus.cs is out of the Compile Remove list.
#if PENDING_MAKERLIBS
using System.Collections.Generic;
using Obnedor;
using Xunit;

namespace Shanghai.Tests
{
	public class MakerLibsPendingTests
	{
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
	}
}
#endif
