/*
 * Parses the main-page initialization response into read-only player status: currencies,
 * invitation data, progress, flags and the previous app version. Most keys are required and throw
 * KeyNotFoundException when absent. The hard-mode progress keys, usepiece, use_questionnaire,
 * charge_list_count and prev_appver are optional. A debug switch can invert UsePiece after
 * parsing.
 */
using System.Collections.Generic;
using Renvotor;
using Obnedor.UniLib;

namespace Obnedor
{
	/// <summary>
	/// メインページ初期化API用の情報受信クラス.
	/// </summary>
	public class MainStatus : ApiDataBase
	{
		#region parameters.

		/// <summary>会員番号.</summary>
		public int Member { get; private set; }
		/// <summary>ニックネーム.</summary>
		public string Nickname { get; private set; }
		/// <summary>所持してるハート数.</summary>
		public int Heart { get; private set; }
		/// <summary>所持してるクリスタル数.</summary>
		public int Crystal { get; private set; }
		/// <summary>所持してる有料クリスタル数.</summary>
		public int CrystalPaid { get; private set; }
		/// <summary>所持してる無料クリスタル数.</summary>
		public int CrystalFree { get; private set; }
		/// <summary>所持してる交換クリスタル数.</summary>
		public int PieceCrystal { get; private set; }
		/// <summary>招待コード.</summary>
		public string InviteCode { get; private set; }
		/// <summary>招待数.</summary>
		public int InvitedCount { get; private set; }
		/// <summary>招待者.</summary>
		public int Invitee { get; private set; }
		/// <summary>最終ログイン時間.</summary>
		public string LastLoginTime { get; private set; }
		/// <summary>次ハート取得時間.</summary>
		public int NextHeartRemainingTime { get; private set; }
		/// <summary>獲得EXP.</summary>
		public int ExPoint { get; private set; }
		/// <summary>クリアエリア.</summary>
		public int MaxArea { get; private set; }
		/// <summary>クリアステージ.</summary>
		public int MaxStage { get; private set; }
        /// <summary>ハードモードクリアエリア.</summary>
        public int MaxAreaHard { get; private set; }
        /// <summary>ハードモードクリアステージ.</summary>
        public int MaxStageHard { get; private set; }

        /// <summary> データベース更新フラグ(フレンドアイテム)</summary>
        public int NewList { get; private set; }
		/// <summary>ユーザー初期化フラグ.</summary>
		public int InitFlg { get; private set; }
		/// <summary>ログインボーナス報酬値.</summary>
		public int Loginbonus { get; private set; }
		/// <summary>有料課金のときに０、交換クリスタルのときに1.</summary>
		public int UsePiece { get; private set; }
		/// <summary>問診票回答項目.</summary>
		public bool UseQuestionnaire { get; private set; }
        /// <summary>満員で受け取れないプレゼントデータ数.</summary>
        public int ChargeListCount { get; private set; }
        /// <summary>前回ログインしたときのアプリバージョン</summary>
        public string PrevAppVer { get; private set; }
		#endregion~parameters.


		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public MainStatus() { }

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public MainStatus(MFRequestData requestData)
			: base(requestData)
		{
			// data is inherited from the base class and holds the parsed response for requestData.
			SetData(data);
		}

		/// <summary>
		/// APIから受け取ったデータを格納する
		/// </summary>
		public void SetData(Dictionary<string, object> data)
		{
			Member = ObnedorTools.ToInt(data["member"]);
			Nickname = data["nickname"].ToString();
			Heart = ObnedorTools.ToInt(data["heart"]);
			Crystal = ObnedorTools.ToInt(data["crystal"]);
			CrystalPaid = ObnedorTools.ToInt(data["crystal_paid"]);
			CrystalFree = ObnedorTools.ToInt(data["crystal_free"]);
			PieceCrystal = ObnedorTools.ToInt(data["piece_crystal"]);
			InviteCode = data["invite_code"].ToString();
			InvitedCount = ObnedorTools.ToInt(data["invited_count"]);
			Invitee = ObnedorTools.ToInt(data["invitee"]);
			LastLoginTime = data["last_login_time"].ToString();
			NextHeartRemainingTime = ObnedorTools.ToInt(data["next_heart_remaining_time"]);
			ExPoint = ObnedorTools.ToInt(data["ex_point"]);
			MaxArea = ObnedorTools.ToInt(data["max_area"]);
			MaxStage = ObnedorTools.ToInt(data["max_stage"]);
            // When these hard-mode keys are absent, the value from an earlier SetData call is
            // kept, or 0 on a fresh instance.
            if (data.ContainsKey("max_area_hard"))
            {
                MaxAreaHard = ObnedorTools.ToInt(data["max_area_hard"]);
            }
            if (data.ContainsKey("max_stage_hard"))
            {
                MaxStageHard = ObnedorTools.ToInt(data["max_stage_hard"]);
            }
            NewList = ObnedorTools.ToInt(data["new_list"]);
			InitFlg = ObnedorTools.ToInt(data["init_flg"]);
			Loginbonus = ObnedorTools.ToInt(data["loginbonus"]);
            // usepiece behaves the same way: if it is absent, the previous value stays.
            if (data.ContainsKey("usepiece"))
			{
				UsePiece = ObnedorTools.ToInt(data["usepiece"]);
			}

            if (data.ContainsKey("use_questionnaire"))
            {
                // True only when the value's text is exactly "true". Any other text, "1" included,
                // gives false.
                UseQuestionnaire = data["use_questionnaire"].ToString().Equals("true");
            }

            // Reset before the optional read, so a response without the key reports 0 rather than
            // an earlier count.
            ChargeListCount = 0;
            if (data.ContainsKey("charge_list_count"))
            {
                ChargeListCount = ObnedorTools.ToInt(data["charge_list_count"]);
            }
            
            // Reset on every call, so a missing key never leaves an older version string in place.
            PrevAppVer = "0.0.0";
            if (data.ContainsKey("prev_appver"))
            {
                PrevAppVer = data["prev_appver"].ToString();
            }
            
            // Runs last so it inverts whatever usepiece gave: 0 becomes 1, and 1 or any other
            // non-zero value becomes 0.
            if (DebugTool.REVERSE_USE_PIECE)
			{
				UsePiece = UsePiece == 0 ? 1 : 0;
			}
		}
	}
}
