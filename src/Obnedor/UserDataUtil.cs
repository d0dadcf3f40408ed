using UnityEngine;
using System;
using System.Text.RegularExpressions;
using ShanghaiLib;

using Obnedor.UniLib;

namespace Obnedor
{
	/// <summary>
	/// ユーザーデータ操作に関するユーティリティクラス
	/// </summary>
	public sealed class UserDataUtil
	{
		/// <summary>
		/// ブラックホールステージ"虚無"が解禁される条件となるステージ最大数
		/// </summary>
		public const int BLACKHOLE_MODE_RELEASE_CONDITION = 15;

		/// <summary>
		/// ニックネームの文字数制限
		/// </summary>
		public const int NICKNAME_LENGTH_LIMIT = 15;

		/// <summary>
		/// Both are read from the current CommonManager on each use, so a CommonManager built
		/// again (CommonManager.ResetApp) is seen here.
		/// </summary>
		static DataManager dataManager { get { return CommonManager.GetInstance().GetOptionManager<DataManager>(); } }
		static ShanghaiStatus shanghaiStatus { get { return dataManager.ShStatus; } }

		/// <summary>
		/// スタミナの所持数が十分かどうかを判定する
		/// </summary>
		/// <returns><c>true</c> if is sufficient stamina; otherwise, <c>false</c>.</returns>
		/// <param name="needStamina">Need stamina - 必要スタミナ</param>
		public static bool IsSufficientStamina(int needStamina)
		{
			var shStatus = GetShanghaiStatus();
			return (shStatus.StaminaCnt >= needStamina) ? true: false;
		}

		/// <summary>
		/// 結晶の所持数が十分かどうかを判定する
		/// </summary>
		/// <returns><c>true</c> if is sufficient crystal; otherwise, <c>false</c>.</returns>
		/// <param name="needCrystal">Need crystal - 必要結晶数</param>
		public static bool IsSufficientCrystal(int needCrystal)
		{
			var shStatus = GetShanghaiStatus();
			return (shStatus.CrystalCnt >= needCrystal) ? true: false;
		}

		/// <summary>
		/// 結晶のカケラの所持数が十分かどうかを判定する
		/// </summary>
		/// <returns><c>true</c> if is sufficient crystal piece; otherwise, <c>false</c>.</returns>
		/// <param name="needCrystalPiece">Need crystal piece - 必要カケラ数</param>
		public static bool IsSufficientCrystalPiece(int needCrystalPiece)
		{
			var shStatus = GetShanghaiStatus();
			return (shStatus.CrystalPieceCnt >= needCrystalPiece) ? true: false;
		}

        /// <summary>
        /// ステージクリア時のランクを計算する
        /// </summary>
        /// <returns>ステージクリア時のランク</returns>
        /// <param name="oldStageData">Old stage data - ステージデータ</param>
        /// <param name="stageData">Stage data - ステージのマスターデータ</param>
        public static int CalcStageClearRank( SaveDataVer1.StageData oldStageData
                                            , StageDataColumn stageData)
        {
			// The value from getSeltaroNumFromDatFile is used as the stage's maximum score for
			// ranking.
			int maxScore = ShanghaiManager.getSeltaroNumFromDatFile(stageData.DatFile.bytes);
			return ShLib.CheckRank(maxScore, oldStageData.score);
		}

        /// <summary>
        /// ステージクリア時に取得できる経験値を計算する
        /// </summary>
        /// <returns>The exp.</returns>
        /// <param name="oldStageData">Old stage data.</param>
        /// <param name="stageData">Stage data.</param>
        public static int CalcExp(  SaveDataVer1.StageData oldStageData
                                  , StageDataColumn stageData)
        {
			int rank_id = CalcStageClearRank(oldStageData, stageData);
			// The rank id is cast to STAGE_RANK and used as the key for the point lookup.
			return ShLib.Rank2Point[(STAGE_RANK)rank_id];
		}

        /// <summary>
        /// ステージクリア時に獲得できるカケラの数を計算する
        /// </summary>
        /// <returns>獲得できるカケラの数</returns>
        /// <param name="before">クリア前のランク</param>
        /// <param name="after">クリア後のランク</param>
        public static int CalcGetCrystalPiece(STAGE_RANK before, STAGE_RANK after)
        {
            // Pieces equal the number of rank steps climbed in the order NONE, B, A, S. For
            // example, NONE to S gives 3 and B to A gives 1. The same rank, a lower rank, or any
            // other pair gives 0.
            if (before == STAGE_RANK.NONE && after == STAGE_RANK.B)
                return 1;
            if (before == STAGE_RANK.NONE && after == STAGE_RANK.A)
                return 2;
            if (before == STAGE_RANK.NONE && after == STAGE_RANK.S)
                return 3;
            if (before == STAGE_RANK.B && after == STAGE_RANK.A)
                return 1;
            if (before == STAGE_RANK.B && after == STAGE_RANK.S)
                return 2;
            if (before == STAGE_RANK.A && after == STAGE_RANK.S)
                return 1;

            return 0;
        }

        /// <summary>
        /// Jalvenex プラグインが参照しているデータマネージャを取得
        /// </summary>
        /// <returns>The data manager.</returns>
		public static DataManager GetDataManager()
		{
			return dataManager;
		}

        /// <summary>
        /// Jalvenex プラグインが参照しているシャンハイステータスを取得
        /// </summary>
        /// <returns>The shanghai status.</returns>
		public static ShanghaiStatus GetShanghaiStatus()
		{
			return shanghaiStatus;
		}

		/// <summary>
		/// 購入したステージ数を取得する
		/// </summary>
		/// <returns>購入したステージ数.</returns>
		public static int GetPurchaseStageCount()
		{
			var salvedVer1 = new SaveDataVer1();
			var count = 0;

			// Counts only the leading run of purchased entries. For example, true, true, false,
			// true gives 2.
			foreach (var isPurchase in salvedVer1.Payments)
			{
				if (isPurchase)
				{
					count++;
				}
				else
				{
					break;
				}
			}

			return count;
		}

		/// <summary>
		/// ブラックホールエンドレスでプレイ可能かどうか
		/// </summary>
		/// <returns><c>true</c> if can play-possible black hole end less; otherwise, <c>false</c>.</returns>
		public static bool IsPlayPossibleBlackholeInfinity()
		{
			var shStatus = GetShanghaiStatus();
            // Playable once the player is past area 1, or has reached stage 15 while in area 1.
            return !(shStatus.MaxArea <= 1 && shStatus.MaxStage < BLACKHOLE_MODE_RELEASE_CONDITION);
        }

		/// <summary>
		/// ブラックホールタイムアタックでプレイ可能かどうか
		/// </summary>
		/// <returns><c>true</c> if can play-possible black hole time attack; otherwise, <c>false</c>.</returns>
		public static bool IsPlayPossibleBlackholeTimeAttack()
		{
			var shStatus = GetShanghaiStatus();
            return !(shStatus.MaxArea <= 1 && shStatus.MaxStage < BLACKHOLE_MODE_RELEASE_CONDITION);
        }

		/// <summary>
		/// プロフィール用の <see cref="InviteList.InviteUserData"/> を取得する
		/// </summary>
		/// <returns>所得したプロフィールデータ</returns>
		public static InviteList.InviteUserData GetInviteUserData()
		{
			var manager = GetDataManager();
			if (manager == null)
			{
				return null;
			}
			var friendInfo = manager.FriendInfo;
			// A missing FriendInfo is replaced by a default one, so the profile is still built.
			if (friendInfo == null)
			{
				friendInfo = new FriendInfo();
			}

			return new InviteList.InviteUserData(
				member: manager.ShStatus.MemberId,
				nickname: manager.ShStatus.Nickname,
				max_area: manager.ShStatus.MaxArea,
				max_stage: manager.ShStatus.MaxStage,
				item_body: friendInfo.item_body,
				item_head: friendInfo.item_head,
				item_accessory1: friendInfo.item_accessory1,
				item_background: friendInfo.item_background
			);
		}

		/// <summary>
		/// ともだちリストのデータを取得する
		/// </summary>
		/// <returns>取得したともだちリスト</returns>
		public static FriendList.FriendUserData GetFriendUserData()
		{
			var manager = GetDataManager();
			if (manager == null)
			{
				return null;
			}
			var friendInfo = manager.FriendInfo;
			if (friendInfo == null)
			{
				friendInfo = new FriendInfo();
			}

			return new FriendList.FriendUserData(
				manager.ShStatus.MemberId,
				friendInfo.friend_code,
				manager.ShStatus.Nickname,
				manager.ShStatus.MaxArea,
				manager.ShStatus.MaxStage,
				manager.ShStatus.LevelPoint,
				friendInfo.base_chara,
				friendInfo.item_body,
				friendInfo.item_head,
				friendInfo.item_tail,
				friendInfo.item_accessory1,
				friendInfo.item_background,
				string.Empty
			);
		}

		/// <summary>
		/// 選択されたエリアを取得する
		/// </summary>
		/// <returns>選択された海域.</returns>
		/// <param name="areaNo">Area no.</param>
		public static SELECTED_AREA GetSelectedArea(int areaNo)
		{
			// Maps area n to bit n-1 of the flag. Area 1 gives 1, area 3 gives 4, and anything
			// above 14 is clamped to 1 << 13 = 8192. Expects areaNo of at least 1.
			if (areaNo > 14)
			{
				areaNo = 14;
			}
			return (SELECTED_AREA)(1 << (areaNo - 1));
		}

		/// <summary>
		/// ニックネームを正常化する
		/// </summary>
		/// <returns>修正されたニックネーム</returns>
		/// <param name="nickname">修正前ニックネーム</param>
		public static string NormalizeNickname(string nickname)
		{
			if (string.IsNullOrEmpty(nickname))
			{
				// Null or empty names show the localized "no_name" text instead.
				return Localization.Get("no_name");
			}
			else
			{
				nickname = ApplyNicknameLengthLimit(nickname);
				return nickname;
			}
		}

		/// <summary>
		/// 文字数制限を適用したニックネームを取得する
		/// </summary>
		/// <returns>文字数制限が適用されたニックネーム</returns>
		/// <param name="nickname">文字数制限適用前ニックネーム</param>
		public static string ApplyNicknameLengthLimit(string nickname)
		{
			// Length is counted in UTF-16 chars. A 17-char name keeps its first 15.
			if (nickname.Length > NICKNAME_LENGTH_LIMIT)
			{
				nickname = nickname.Substring(0, NICKNAME_LENGTH_LIMIT);
			}
			return nickname;
		}

		/// <summary>
		/// ニックネームの内容に問題が無いかをチェックする
		/// </summary>
		/// <returns><c>true</c>問題ない, <c>false</c>ニックネームに異常発見.</returns>
		/// <param name="nickname">ニックネーム</param>
		public static bool InvalidateNickname(string nickname)
		{
			// true means the name is usable. false only when it is empty or whitespace after
			// trimming.
			string inp = nickname.Trim();
			if(string.IsNullOrEmpty(inp) == true) return (false);
			return (true);
		}

		/// <summary>
		/// 友達コードが有効かチェック
		/// </summary>
		/// <returns><c>true</c> 有効, <c>false</c> 無効.</returns>
		/// <param name="code">友達コード</param>
		public static bool IsValidityFriendCode(string code)
		{
			if(string.IsNullOrEmpty(code) == true) return (false);

			// The length check together with the 12-char pattern means the match covers the whole
			// string, so "12-3456-7890" passes and "12-3456-78901" does not.
			if (code.Length != "XX-XXXX-XXXX".Length) return (false);
			return (Regex.IsMatch(code, @"\d{2}-\d{4}-\d{4}") == true)? true : false;
		}

        /// <summary>
        /// 挨拶ができるかどうかをチェックする
        /// </summary>
        /// <returns>可能かどうか(true:できる false:できない)</returns>
        /// <param name="lastGreeting">最後に挨拶した日</param>
        /// <param name="nowDate">現在日時</param>        
        public static bool IsPossibleGreeting(DateTime lastGreeting, DateTime nowDate)
        {
			// Only the calendar date is compared. A greeting at 23:59 allows another one from
			// 00:00 of the next day.
			DateTime lastGreetingDate = new DateTime(lastGreeting.Year, lastGreeting.Month, lastGreeting.Day);
			DateTime nowDate2 = new DateTime(nowDate.Year, nowDate.Month, nowDate.Day);
			return  lastGreetingDate < nowDate2;
        }

		/// <summary>
		/// 挨拶のメッセージに埋め込まれているユーザーを名前に正常化する
		/// 例: "[2222]のおかげでクリア！" -> "一郎のおかげでクリア！"
		/// </summary>
		/// <returns>正常化した挨拶メッセージ</returns>
		/// <param name="message">[ユーザーID]が埋め込まれた挨拶メッセージ</param>
		/// <param name="friendList">Friend list>フレンドリスト</param>
		public static string NormalizeGreetingPresentText(string message, FriendList friendList)
		{
			// Only the first "[" and the first "]" are used. Replace then swaps every copy of that
			// same tag. A non-numeric id, an unknown user or a friend list not loaded yet (the gift
			// box opens from Title before any friend fetch) leaves the message as it was.
			int startpos = message.IndexOf("[");
			int endpos = message.IndexOf("]");
			string retstr = message;

			if(endpos >= 0 && startpos < endpos){
				string id = message.Substring(startpos + 1, endpos - startpos - 1);
				int result = -1;
				bool ret = int.TryParse(id, out result);
				if(ret == true && friendList != null){
					result = int.Parse(id);
					FriendList.FriendUserData data = friendList.GetUserData(result);
					if(data != null){
						retstr = retstr.Replace("[" + id + "]", UserDataUtil.NormalizeNickname(data.nickname));
					}
				}
			}
		
			return (retstr);
		}

		/// <summary>
		/// アプリバージョンを配列に変換
		/// </summary>
		/// <returns>配列に変換した数値[メジャーVer.][マイナーVer.][パッチVer.](配列サイズ3固定)</returns>
		/// <param name="appver">アプリバージョン</param>
		public static int[] ConvertAppArray(string appver)
		{
			// Always returns three entries. Input that is empty or has fewer than three
			// dot-separated parts gives 0, 0, 0.
			int[] arl = new int[3];
			if(string.IsNullOrEmpty(appver) == true) return (arl);
			string[] buf = appver.Split('.');
			if(buf != null && buf.Length >= 3){
				arl[0] = ObnedorTools.ToInt(buf[0], 0);
				arl[1] = ObnedorTools.ToInt(buf[1], 0);
				arl[2] = ObnedorTools.ToInt(buf[2], 0);
			}
			return (arl);
		}

		/// <summary>
		/// オートプレイ対局をリトライする際に必要な結晶数を計算する
		/// </summary>
		/// <returns>配列[0]消費結晶数<br/>[1]必要結晶数</returns>
		/// <param name="tilesNum">タイル数</param>
		/// <param name="isHard">Is hard.ハードに設定しているか</param>
		public static int[] CalcNecessaryCrystalOfRetryFromAutoPlay(int tilesNum, bool isHard)
		{
			// オートプレイで対局が発生すると結晶が加算されるので、リトライ時に消費するのは1個
			// 必要結晶は0にしておくことにする
			int[] ret = new int[2]{ 1, 0 };
			return(ret);
		}
	}
}
