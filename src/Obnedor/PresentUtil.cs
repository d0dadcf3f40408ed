/*
 * Static helpers for showing presents: one parses fixed-format timestamps and one maps item ids to
 * localized names.
 */
using UnityEngine;
using System;

namespace Obnedor
{
	/// <summary>
	/// プレゼント表示系のユーティリティクラス
	/// </summary>
	public sealed class PresentUtil
	{
		/// <summary>
		/// Expects exactly the yyyyMMddHHmmss form with invariant culture, the same form
		/// GetRankingTime returns.
		/// </summary>
		public static DateTime ConvertToDateTime( string target )
		{
			return DateUtil.ParseExact( target, "yyyyMMddHHmmss", System.Globalization.DateTimeFormatInfo.InvariantInfo );	
		}
		
		/// <summary>
		/// アイテム名を返す
		/// </summary>
		public static string GetItemName( int itemId )
		{
			string result = string.Empty;
			switch( itemId ){
			// Ids 100 and 102 share the crystal name; any other unlisted id returns the literal
			// "NO DATA.".
			case 100:
			case 102:
				result = Localization.Get( "crystal" );
				break;
			case 101:
				result = Localization.Get( "crystal_piece" );
				break;
			default:
				result = "NO DATA.";
				break;
			}
			return result;
		}
	}
}
