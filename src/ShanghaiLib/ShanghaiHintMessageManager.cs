/*
 * Builds localized hint message text. Character-specific keys combine the friend info's base_chara
 * with an entry of a fixed key table, while system keys use the same table without a character.
 * The text itself comes from Localization.Get. When the static Vertical flag is set, the character
 * messages are rearranged into columns read right to left. The crystal messages skip that step and
 * insert a count only when it is positive.
 */
using UnityEngine;

namespace ShanghaiLib
{
    /// <summary>
    /// メッセージ表記
    /// </summary>
    public class ShanghaiHintMessageManager
	{
		/// <summary>
		/// Set once in the constructor, but base_chara is read again on every key build.
		/// </summary>
		Obnedor.FriendInfo	friendInfo;
		static public bool	Vertical = false;

		/// <summary>
		/// The getters pass fixed indices 0 to 7, so entries must keep this order.
		/// </summary>
		readonly string[] MessageKey = {
			"deadlock", "single_deadlock", "validity_seltaro", "invalid_seltaro", 
			"hint_over", "start_guidplay", "need_crystal", "need_crystal_piece"
		};
		private const string VERTICAL_SPACER_CHAR = "　";

		public ShanghaiHintMessageManager ()
		{
			//キャラ情報取得
			CommonManager manager = CommonManager.GetInstance ();
			//フレンド共通
			Obnedor.DataManager dataManager = manager.GetOptionManager<Obnedor.DataManager> ();
			friendInfo = dataManager.FriendInfo;
		}

		//デッドロック
		public string GetMessageDeadlock ()
		{
			return GetLocalizeMessage (GetLocalizeKey (0));
		}

		//残り3になったときのデットロックメッセージ
		public string GetMessageSingleDeadlock ()
		{
			return GetLocalizeMessage (GetLocalizeKey (1));
		}

		//有効牌メッセージ
		public string GetMessageValiditySeltaro ()
		{
			return GetLocalizeMessage (GetLocalizeKey (2));
		}

		//無効牌メッセージ
		public string GetMessageInvalidSeltaro ()
		{
			return GetLocalizeMessage (GetLocalizeKey (3));
		}

		//ヒント終了
		public string GetMessageHintOver ()
		{
			return GetLocalizeMessage (GetLocalizeKey (4));
		}

		//チュートリアルスタート
		public string GetMessageStartGuidplay ()
		{
			return GetLocalizeMessage (GetLocalizeKey (5));
		}

		//必要水晶がたりない（タイトルのみ）
		public string GetTitleNeedCrystalOrCrystalPiece()
		{
			return Localization.Get ("hint_mes_need_crystal_title");
		}

		//必要水晶がたりない
		public string GetMessageNeedCrystal (int needCrystal = 0)
		{
			string source = GetLocalizeMessage (GetLocalizeKeySystem (6), false);
			// A zero or negative count leaves the text unformatted, so any placeholder stays in
			// it.
			if (needCrystal > 0) {
				 source = string.Format (source, needCrystal);
			}

			return source;
		}

		//必要水晶欠片がたりない
		public string GetMessageNeedCrystalPiece (int needCrystalPiece = 0)
		{
			string source = GetLocalizeMessage (GetLocalizeKeySystem (7), false);
			if (needCrystalPiece > 0) {
				source = string.Format (source, needCrystalPiece);
			}

			return source;
		}

		private string GetLocalizeKey (int mesId)
		{
			int localizeNum = friendInfo.base_chara;
			// For example, base_chara 0 with index 0 gives "hint_mes_ch_1_deadlock".
			if (localizeNum <= 0) {
				localizeNum = 1;
			}

			return string.Format ("hint_mes_ch_{0}_{1}", localizeNum, MessageKey[mesId]);
		}

		private string GetLocalizeKeySystem (int mesId)
		{
			return string.Format ("hint_mes_{0}", MessageKey[mesId]);
		}

		private string GetLocalizeMessage (string key)
		{
			return GetLocalizeMessage (key, Vertical);
		}

		private string GetLocalizeMessage (string key, bool vertical)
		{
			string message = Localization.Get (key);
			if (vertical) {
				message = MakeVerticalWriting (message);
			}

			return message;
		}

		private string MakeVerticalWriting (string source)
		{
			string[] lines = source.Split (new[] { "\n" }, System.StringSplitOptions.None);
			string result = string.Empty;
			string resultLine = string.Empty;
			bool incomplete = true;
			int position = 0;
			
			while (incomplete) 
			{
				incomplete = false;
				// 右側から読むので、最後の文字列から逆順にアクセスする
				for (int li = lines.Length - 1; li >= 0; li--) 
				{
					// 文字列の縦読用処理
					resultLine += GetStringFromLine (lines[li], position);
					
					// 文字数分処理が終わったらfalse
					if (position < lines[li].Length) {
						// The loop keeps going while any line still has a character at this
						// position.
						incomplete = true;
					}
				}
				
				// 読み取ったものがあれば書き込む
				if (incomplete) {
					result += resultLine + "\n";
				}
				
				// 次の行に変更
				resultLine = string.Empty;
				position++;
			}
			
			return result;
		}

		private string GetStringFromLine (string source, int position)
		{
			// 文字列の縦読用処理
			if (position < source.Length) 
			{
				return source[position].ToString ();
			}
			// The full-width space pads shorter lines so their columns stay aligned.
			return VERTICAL_SPACER_CHAR;
		}
	}
}
