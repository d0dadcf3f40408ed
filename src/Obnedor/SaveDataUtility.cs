/*
 * Stores and loads save files under the app's persistent data directory, as a 4-byte big-endian
 * version header followed by UTF-16 text that may be scrambled by a reversible per-byte
 * XOR-and-add pass. Every public entry point first maps its path through MakeDataPath, so relative
 * names land under the root and already-rooted paths pass through unchanged. Writing goes from
 * dictionary to MiniJSON text, then to bytes, optionally through jamEncode, and then to the file;
 * reading runs the reverse through _ReadTextFromBinaryFile, which returns the version and the text
 * together. The useJamming flag must match between writing and reading, since nothing in the file
 * records it.
 */
namespace Obnedor
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;
	using UnityEngine;
	using MiniJSON;

	/// <summary>
	/// セーブデータ書き込み/読み込み管理クラス.
	/// </summary>
	public sealed class SaveDataUtility
	{
		/// <summary>
		/// 難読化用文字列.
		/// </summary>
		private const string JammerString = "JAMMER_KEY_PLACEHOLDER";

		/// <summary>
		/// Gets ルートディレクトリパス.
		/// </summary>
		/// <value>ルートディレクトリパス.</value>
		public static string RootDir
		{
			get
			{
				return Application.persistentDataPath;
			}
		}

		/// <summary>
		/// データパスに変換.
		/// </summary>
		/// <returns>The full path.</returns>
		/// <param name="path">Path.</param>
		public static string MakeDataPath(string path)
		{
			// Null or empty maps to the root directory itself, not to a file inside it.
			if (string.IsNullOrEmpty(path))
				return RootDir;

			if (path.StartsWith(RootDir))
				return path; // 相対パスが含まれているなど、不正なデータパスの場合のみ変換

			// Separators are trimmed on both sides so Path.Combine never gets a rooted second
			// argument, which would make it drop the root; for example root "/data/app/" and path
			// "/save/a.dat" become "/data/app/save/a.dat".
			var root = RootDir;
			while (root.EndsWith("\\") || root.EndsWith("/"))
				root = root.Substring(0, root.Length - 1);
			while (path.StartsWith("\\") || path.StartsWith("/"))
				path = path.Substring(1, path.Length - 1);
			// GetFullPath resolves "." and ".." segments into an absolute path, and since a result
			// under the root starts with RootDir, passing it through MakeDataPath again returns it
			// unchanged.
			return Path.GetFullPath(Path.Combine(root, path));
		}

		/// <summary>
		/// テキストをバイナリファイルに書き込む.
		/// </summary>
		/// <param name="path">書き込みファイルパス.</param>
		/// <param name="texts">書き込むテキスト.</param>
		/// <param name="SaveDataVersion">セーブデータバージョン（クラス間で独自に定義、変更可能。デフォルトでは0x01000000）.</param>
		/// <param name="useJamming">難読化を行うか.</param>
		public static void WriteBytesFromText(string path, string texts, int SaveDataVersion = 0x01000000, bool useJamming = true)
		{
			path = MakeDataPath(path); // データパスに変換

			byte[] src = System.Text.Encoding.Unicode.GetBytes(texts);
			// The buffer is sized before jamming, which works because jamEncode changes bytes in
			// place and keeps the length; the first 4 bytes hold the version.
			byte[] data = new byte[src.Length + 4];
			if (useJamming) src = jamEncode(src); // 簡易的な難読化処理

			// セーブデータバージョンを書き込む
			data[0] = (byte)((SaveDataVersion >> 24) & 0xFF);
			// Big-endian order: the default 0x01000000 is written as 01 00 00 00, and
			// _ReadTextFromBinaryFile rebuilds it in the same order.
			data[1] = (byte)((SaveDataVersion >> 16) & 0xFF);
			data[2] = (byte)((SaveDataVersion >> 8) & 0xFF);
			data[3] = (byte)((SaveDataVersion) & 0xFF);
			
			// 文字列バイナリ配列へ移す
			Array.Copy(src, 0, data, 4, src.Length);

			// ファイル書き込み.
			using (var stream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite))
			{
				// FileMode.Create truncates any existing file; failures while writing are logged
				// and swallowed, but an exception from opening the stream happens before this try
				// and reaches the caller.
				try
				{
					stream.Write(data, 0, data.Length);
					stream.Close();
				}
				catch (Exception e)
				{
					DeviceConsole.Log(e);
				}
			}
		}

		/// <summary>
		/// JsonSimpleのMap型情報を、整形してバイナリファイルに出力.
		/// </summary>
		/// <param name="path">書き込みファイルパス.</param>
		/// <param name="json">JsonSimpleのMap型.</param>
		/// <param name="SaveDataVersion">セーブデータバージョン.</param>
		/// <param name="useJamming">難読化を行うか.</param>
		public static void SerializeAndWriteJson(string path, Dictionary<string, object> json, int SaveDataVersion = 0x01000000, bool useJamming = true)
		{
			// A null dictionary writes nothing and leaves any existing file as it was.
			if (json == null) return;

			var jsonStr = Json.Serialize(json);

			WriteBytesFromText(path, jsonStr, SaveDataVersion, useJamming);
		}

		/// <summary>
		/// セーブデータ情報を、整形してバイナリファイルに出力.
		/// </summary>
		/// <param name="dataInfo">セーブデータ情報.</param>
		/// <param name="useJamming">難読化を行うか.</param>
		public static void SerializeAndWriteSaveDataInfo(SaveDataInfo.DataInfo dataInfo, bool useJamming = true)
		{
			// The file is stamped with dataInfo.CurrentVersion, which ReadAndSetSaveDataInfo later
			// hands back through SetLoadedVersion.
			SerializeAndWriteJson(dataInfo.Path, dataInfo.Data, dataInfo.CurrentVersion, useJamming);
		}

		/// <summary>
		/// バイナリファイルから文字列を取得する.
		/// </summary>
		/// <param name="path">読み込みファイルパス.</param>
		public static string ReadTextFromBinaryFile(string path, bool useJamming = true)
		{
			var vt = _ReadTextFromBinaryFile(path, useJamming);
			if (vt == null) return null;

			// Index 0 holds the int version and index 1 the decoded text; only the text is
			// returned.
			return vt[1].ToString();
		}

		/// <summary>
		/// Returns the same two-element array as _ReadTextFromBinaryFile, or null when the file is
		/// missing or too short.
		/// </summary>
		public static object[] ReadVersionAndTextFromBinaryFile(string path, bool useJamming = true)
		{
			return _ReadTextFromBinaryFile(path, useJamming);
		}

		private static object[] _ReadTextFromBinaryFile(string path, bool useJamming = true)
		{
			path = MakeDataPath(path); // データパスに変換

			if (File.Exists(path))
			{
				byte[] texts;
				byte[] data;

				using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read))
				{
					data = new byte[stream.Length];
					// The whole file is read with one Read call into a buffer of the file's
					// length.
					stream.Read(data, 0, data.Length);
					stream.Close();
				}
				// A file under 4 bytes cannot hold the version header, so it is deleted; a failed
				// delete is only logged, and null is still returned.
				if (data == null || data.Length < 4)
				{
					// ファイル破損
					try
					{
						File.Delete(path);
					}
					catch (Exception e)
					{
						DeviceConsole.Log(e);
					}
					return null;
				}

				// データバージョン取得
				int version = (data[0] << 24) + (data[1] << 16) + (data[2] << 8) + data[3];

				// 先頭4バイトを抜いた情報を取得
				texts = new byte[data.Length - 4];
				// The header is never jammed, so decoding starts at the first text byte, where
				// jamEncode started. A first version byte of 0x80 or more lands in the sign bit
				// and gives a negative int, the same value a negative version had when it was
				// written.
				Array.Copy(data, 4, texts, 0, texts.Length);

				if (useJamming) texts = jamDecode(texts); // 簡易的な難読化処理解除
				// Encoding.Unicode is UTF-16 little-endian, the encoding WriteBytesFromText used.
				var enc = System.Text.Encoding.Unicode.GetString(texts);

				return new object[] { version, enc };
			}

			return null;
		}

		/// <summary>
		/// バイナリファイルからセーブデータを取得し、Map型のデータに変換して返す.
		/// </summary>
		/// <param name="path">読み込みファイルパス.</param>
		public static Dictionary<string, object> ReadAndMakeJson(string path, bool useJamming = true)
		{
			path = MakeDataPath(path); // データパスに変換

			// FileExists maps the path again; because it already starts with RootDir, it passes
			// through unchanged.
			if (FileExists(path))
			{
				string jsonBuffer = ReadTextFromBinaryFile(path, useJamming);

				if (!string.IsNullOrEmpty(jsonBuffer))
				{
					// The as-cast yields null when the JSON top level is not an object, such as an
					// array or a number.
					var data = Json.Deserialize(jsonBuffer) as Dictionary<string, object>;
					return data;
				}
			}

			return null;
		}

		public static void ReadAndSetSaveDataInfo(SaveDataInfo.DataInfo dataInfo, bool useJamming = true)
		{
			if (dataInfo == null) return;

			string path = dataInfo.Path;

			path = MakeDataPath(path); // データパスに変換

			// A missing file leaves dataInfo untouched, both its Data and its loaded version.
			if (FileExists(path))
			{
				var vt = _ReadTextFromBinaryFile(path, useJamming);
				if (vt == null) return;

				// The version is recorded before Data is replaced; Data becomes null if the text
				// is not a JSON object.
				dataInfo.SetLoadedVersion((int)vt[0]);
				dataInfo.Data = Json.Deserialize(vt[1].ToString()) as Dictionary<string, object>;
			}
		}

		/// <summary>
		/// 簡易的な難読化処理（エンコード）.
		/// </summary>
		/// <returns>The encode.</returns>
		/// <param name="src">Source.</param>
		private static byte[] jamEncode(byte[] src)
		{
			//【COMMENT】少々複雑なので、変更する際は内容をよく確認してから実装した方が良いと思います

			byte[] j = System.Text.Encoding.ASCII.GetBytes(JammerString);
			int i;
			int ji = 0;
			byte ii = 1;
			// Each byte is XORed with the next key byte, cycling through the key, and then raised
			// by a counter that starts at 1 and wraps from 255 to 0; byte arithmetic keeps both
			// steps modulo 256. The array passed in is changed in place and returned.
			for (i = 0; i < src.Length; i++)
			{
				src[i] ^= j[ji];
				src[i] += ii++;
				ji = (ji + 1) % j.Length;
			}
			return src;
		}

		/// <summary>
		/// 簡易的な難読化処理（デコード）.
		/// </summary>
		/// <returns>The decode.</returns>
		/// <param name="src">Source.</param>
		private static byte[] jamDecode(byte[] src)
		{
			//【COMMENT】少々複雑なので、変更する際は内容をよく確認してから実装した方が良いと思います

			byte[] j = System.Text.Encoding.ASCII.GetBytes(JammerString);
			int i;
			int ji = 0;
			byte ii = 1;
			// Reverses jamEncode step by step in the opposite order: subtract the same counter,
			// then XOR with the same key byte. Key index and counter restart for each call, so the
			// input must be exactly the sequence jamEncode produced, from its first byte.
			for (i = 0; i < src.Length; i++)
			{
				src[i] -= ii++;
				src[i] ^= j[ji];
				ji = (ji + 1) % j.Length;
			}
			return src;
		}

		/// <summary>
		/// パスを指定してファイルの有無確認.
		/// </summary>
		/// <returns><c>true</c>, if exists was fileed, <c>false</c> otherwise.</returns>
		/// <param name="path">Path.</param>
		public static bool FileExists(string path)
		{
			path = MakeDataPath(path); // データパスに変換
			return File.Exists(path);
		}

		/// <summary>
		/// パスを指定してファイルの削除.
		/// </summary>
		/// <returns><c>true</c>, if delete was filed, <c>false</c> otherwise.</returns>
		/// <param name="path">Path.</param>
		public static bool FileDelete(string path)
		{
			path = MakeDataPath(path); // データパスに変換
			if (File.Exists(path))
			{
				// Exceptions from File.Delete are not caught here; false only means there was no
				// file.
				File.Delete(path);
				return true;
			}
			return false;
		}
	}
}
