/*
 * Device and text helpers: an OS version test against 4.3.0, single-character checks, and a
 * formatter that turns typed input into an invite code of digits and hyphens.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;

public sealed class SystemUtil
{
	#region 3D酔い対策
	/// <summary>
	/// 判定の境界となるOSバージョン
	/// </summary>
	private const string BORDER = "4.3.0";

	/// <summary>
	/// OSバージョンが境界以上かどうか
	/// </summary>
	/// <returns></returns>
	public static bool Is3DView()
	{
		bool result = false;
		try
		{
			//システム情報のOSバージョンによる判定
			string[] str = SystemInfo.operatingSystem.Split(' ');//3番目の要素がバージョン情報
			// Any exception, such as fewer than three parts or a non-numeric version part, leaves
			// result false.
			string version = str[2];
			// Numeric comparison of each dot-separated part: "10.0" sorts above "4.3.0".
			result = CompareVersion(version, BORDER) >= 0 ? true : false;
		}
		catch(Exception)
		{
		}
		return result;
	}

	private static int CompareVersion(string a, string b)
	{
		string[] x = a.Split('.');
		string[] y = b.Split('.');
		for (int i = 0; i < Math.Max(x.Length, y.Length); i++)
		{
			// Missing parts count as 0, so "4.3" compares equal to "4.3.0".
			int p = i < x.Length ? int.Parse(x[i]) : 0;
			int q = i < y.Length ? int.Parse(y[i]) : 0;
			if (p != q) return p.CompareTo(q);
		}
		return 0;
	}
	#endregion

	public static bool IsAlphabetOrNumeric(string str)
	{
		if (string.IsNullOrEmpty(str))
			return false;

		// Only single-character strings reach the regex, so the unanchored pattern effectively
		// tests that one character.
		if (str.Length > 1)
			return false;

		return System.Text.RegularExpressions.Regex.IsMatch(str, @"[a-zA-Z0-9]");
	}

	public static bool IsNumeric(string str)
	{
		if (string.IsNullOrEmpty(str))
			return false;

		if (str.Length > 1)
			return false;

		return System.Text.RegularExpressions.Regex.IsMatch(str, @"[0-9]");
	}

	public static string FairingInviteCode(string source)
	{
		string tmp = source;
		if (string.IsNullOrEmpty(tmp)) return string.Empty;

		string conv = null;

		for (int i = 0; i < 11; i++)
		{
			if (i >= tmp.Length)
				break;

			string s = tmp[i].ToString();

			bool isAvailable = false;// 規定書き込み可能な文字かどうか

			// Positions 3 and 7 always come out as hyphens. A digit there gets a hyphen inserted
			// before it in tmp, which moves the digit to the next position; any other character is
			// replaced in the output only. For example "1234567890" gives "123-456-789", since
			// output stops at 11 characters.
			if (i == 3 ||
				i == 7)
			{
				// 3列目・7列目はハイフンの位置
				isAvailable = s.Equals("-");
				if (!isAvailable)
				{
					// ハイフン以外の場合、数字なら直前にハイフンを入れる
					if (IsNumeric(s))
					{
						tmp = tmp.Insert(i, "-");
						s = "-";
					}
					else
						s = "-";
					isAvailable = true;
				}
			}
			else
			{
				// 数字のみ入れられる
				isAvailable = IsNumeric(s);
			}

			// The first disallowed character ends the code; if it is at position 0, conv is still
			// null, and null is returned.
			if (!isAvailable)
				break;

			conv += s;
		}

		return conv;
	}
}
