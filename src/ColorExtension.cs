/*
 * Converts between Unity Color values and hex colour strings. ConvertFromHex strips an optional
 * leading '#' and expands three-digit shorthand by doubling each digit. It then turns each
 * two-digit pair into a 0–1 channel through HexCodeConvertToInt. ConvertToHex goes the other way:
 * it scales each channel to 0–255 and formats it as lowercase hex, with no '#' and no alpha.
 */
using UnityEngine;
using System;

/// <summary>
/// コードから色を呼び出すための拡張メソッド
/// CommonLib->Lib
/// </summary>
public static class ColorExtension
{
	/// <summary>
	/// #abcdef形式から16進数の変換
	/// </summary>
    public static Color ConvertFromHex(string hexcode)
    {
        return ConvertFromHex(hexcode, Color.white);
    }

	/// <summary>
	/// #abcdef形式から16進数の変換（エラー値付き）
	/// </summary>
    public static Color ConvertFromHex(string hexcode, Color defaultColor)
    {
        if(hexcode.StartsWith("#")){
            hexcode = hexcode.Substring(1,hexcode.Length-1);
        }

        string hex = hexcode;
        // Shorthand such as "f80" becomes "ff8800". Any length other than 3 or 6, once the '#' is
        // removed, falls through to defaultColor.
        if(hex.Length == 3){
            hex = string.Empty;
            for(int index = 0 ; index < hexcode.Length; index ++)
            {
                hex += hexcode[index].ToString();
                hex += hexcode[index].ToString();
            }
        }
        
        if(hex.Length == 6)
        {
            // Each pair becomes high*16+low over 255. For example, "ff8800" gives r=255/255=1,
            // g=(8*16+8)/255≈0.533 and b=0. A non-hex digit counts as 0 rather than rejecting the
            // string, and alpha takes the constructor's default of 1.
            Color convertColor = new Color(
                (((HexCodeConvertToInt(hex[0].ToString(), 0)*16) + 
                    HexCodeConvertToInt(hex[1].ToString(), 0))/255.0f),
                (((HexCodeConvertToInt(hex[2].ToString(), 0)*16) + 
                    HexCodeConvertToInt(hex[3].ToString(), 0))/255.0f),
                (((HexCodeConvertToInt(hex[4].ToString(), 0)*16) + 
                    HexCodeConvertToInt(hex[5].ToString(), 0))/255.0f)
                );
            return convertColor;
        }
        return defaultColor;
    }

	/// <summary>    
	/// 16進数1桁 -> int 変換できない場合はerrorValue
	///	</summary>
	public static int HexCodeConvertToInt(string hex, int errorValue)
    {
        int value = 0;
        // Lower-casing first lets 'A'–'F' reach the 'a'–'f' branch. For example, "B" becomes 'b' =
        // 98, and 98-97+10 gives 11.
        hex = hex.ToLower();
        
        if(hex.Length != 1)
        {
            return errorValue;
        }
        
        var c = hex[0];

        try
        {
            value = (int)c;

            if(value >= 48/*'0'*/ && value <= 58/*'9'*/)
            {
                value = value - 48/*'0'*/;
            }
            else if((value >= 97/*'a'*/) && (value <= 102 /*'f'*/))
            {
                value = value -97/*'a'*/ + 10;
            }
            else
            {
                value = errorValue;
            }
        }
        catch{
            value = errorValue;
        }
        return value;
    }

	/// <summary>
	/// unity標準のColorは"#ff0000ff"の形に変換するが、
	/// 一般的にはアルファ要素を抜いた"#0000ff"で用いることがほとんど。
	/// その変換を行う。
	/// </summary>
    public static string ConvertToHex(Color color)
    {
        // The cast truncates rather than rounds, so a channel of 0.5 gives (int)127.5 = 127, which
        // formats as "7f".
        int r = (int)(color.r * 255);
        int g = (int)(color.g * 255);
        int b = (int)(color.b * 255);
        return ConvertColorValueToHexColorCodeFromInt(r,"ff") 
            + ConvertColorValueToHexColorCodeFromInt(g,"ff") 
            + ConvertColorValueToHexColorCodeFromInt(b,"ff");
    }

	private static string ConvertColorValueToHexColorCodeFromInt(
        int value, string errorValue)
    {
        string hex = errorValue;
        try{
            hex = Convert.ToString(value, 16);

            // Padding keeps single-digit results two characters wide, so 10 becomes "0a" and the
            // three pairs concatenate into a six-character code for channels in 0–255.
            if(hex.Length == 1) 
            {
                hex = "0"+hex;
            }
        }
        catch
        {
            hex = errorValue;
        }
        return hex;
    }

}
