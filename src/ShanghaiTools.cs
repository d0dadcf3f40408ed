using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Obnedor;
using Obnedor.UniLib;
using ShanghaiLib;
using MiniJSON;
using System.Text.RegularExpressions;

public static class ShanghaiTools
{
	private const string InvalidHoursTime = "--:--:--";
	private const string InvalidMinitesTime = "--:--";
	private const string MaxTime = "99:59";
	private static readonly StringBuilder builder = new StringBuilder ();
	public static ShanghaiLib.MyRandom rnd1000 = null;

	public static DateTime ToDate (object obj, DateTime def)
	{
		DateTime ret;
		if (DateTime.TryParse (obj.ToString (), out ret)) {
			ret = DateTime.Parse (obj.ToString ());
			return Obnedor.DateUtil.LocalToJapan (ret);
		}
		return def;
	}

	public static List<T> ToList<T> (object obj)
	{
		List<object> objList = obj as List<object>;
		if (objList != null) {
			return new List<T>(objList.Cast<T> ());
		}
		else {
			return null;
		}
	}

	public static Dictionary<string, object> ToSimpleDictionary (object obj)
	{
		return obj as Dictionary<string, object>;
	}

	public static GameObject LoadResourcePrefab (string path)
	{
		GameObject prefab = Resources.Load (path) as GameObject;
		return prefab;
	}
	
	public static TClass LoadResourcePrefab<TClass> (string path) where TClass : Component
	{
		GameObject prefab = Resources.Load (path) as GameObject;
		if (prefab != null) {
			return prefab.GetComponent<TClass>();
		}
		return null;
	}
	
	public static GameObject CreateFromResourcePrefab (string path)
	{
		GameObject prefab = LoadResourcePrefab (path);
		GameObject go = UnityEngine.Object.Instantiate (prefab);
		if (go != null) {
			Transform transform = go.transform;
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
			transform.localScale = Vector3.one;
		}
		return go;
	}
	
	public static TClass CreateFromResourcePrefab<TClass> (string path) where TClass : Component
	{
		GameObject go = ShanghaiTools.CreateFromResourcePrefab (path);
		return go.GetComponent<TClass>();
	}
	
	public static GameObject CreateFromResourcePrefabInParent (string path, GameObject parent)
	{
		GameObject prefab = LoadResourcePrefab (path);
		GameObject go = UnityEngine.Object.Instantiate (prefab);
		if (go != null) {
			if (parent != null) {
				go.layer = parent.layer;
				go.transform.parent = parent.transform;
			}
			Transform transform = go.transform;
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
			transform.localScale = Vector3.one;
		}
		return go;
	}
	
	public static TClass CreateFromResourcePrefabInParent<TClass> (string path, GameObject parent) where TClass: Component
	{
		GameObject go = ShanghaiTools.CreateFromResourcePrefabInParent (path, parent);
		return go.GetComponent<TClass>();
	}
	
	public static string FormatTime (long seconds)
	{
		if(seconds < 0)
		{
			return InvalidHoursTime;
		}
		
		long hour = seconds / 3600;
		long min = (seconds / 60) % 60;
		long sec = seconds % 60;
		if (hour > 99) {
			hour = 99;	
		}
		
		builder.Length = 0;
		builder.Append ( hour.ToString ("D2") );
		builder.Append (":");
		builder.Append ( min.ToString ("D2") );
		builder.Append (":");
		builder.Append ( sec.ToString ("D2") );
		return builder.ToString ();
	}
	
	public static string TimerFormatTime (long seconds)
	{
		if(seconds < 0)
		{
			return InvalidMinitesTime;
		}
		
		long min = (seconds / 60);
		long sec = seconds % 60;
		if (min > 99) {
			return MaxTime;	
		}
		
		builder.Length = 0;
		builder.Append ( min.ToString ("D2") );
		builder.Append (":");
		builder.Append ( sec.ToString ("D2") );
		return builder.ToString ();
	}
	
	public static T FindObject<T>() where T : class
	{
		return UnityEngine.Object.FindObjectOfType(typeof(T)) as T;
	}
	
	/// <summary>
	/// MyRandom class は db3 形式の rand を採用しています。
	/// db3 形式でよくあるのが high for の数が少ないと同じ値が続けて出てくる事です。
	/// それを回避する為の物です。
	/// </summary>
	/// <param name='hairetu'>
	/// Hairetu.
	/// </param>
	/// <param name='len'>
	/// Length.
	/// </param>
	/// <param name='max'>
	/// Max.
	/// </param>
	/// <param name='rand'>
	/// Rand.
	/// </param>
	/// <param name='Option'>
	/// Option.
	/// </param>
	public static void NoDoubleRand(int[] hairetu , int len, int max,ShanghaiLib.MyRandom rand,int Option = 0)
	{
		if(len >= max)
		{
			if(Option == 0)
			{
				int tmp = rand.Next(max);
				for(int i = 0; i < len ; i ++)
				{
					tmp ++;
					hairetu[i] = i;
				}
			}
			for(int j = 0 ; j < len ; j++)
			{
				int a = rand.Next(len);
				int tmp = hairetu[j];
				hairetu[j] = hairetu[a];
				hairetu[a] = tmp;
			}
		}
		else
		{
			int[] hairetu2 = new int[50];
			if(Option == 0)
			{
				int tmp = rand.Next(max);
				for(int i = 0; i < max ; i ++)
				{
					tmp ++;
					hairetu2[i] = i;
				}
			}
			for(int j = 0; j < max ; j++)
			{
				int a = rand.Next(len);
				int tmp = hairetu2[j];
				hairetu2[j] = hairetu2[a];
				hairetu2[a] = tmp;
			}
			for(int i = 0; i < len ; i++ )
			{
				hairetu[i] = hairetu2[i];
			}
		}
	}
	
	public static Dictionary<string, object> NormalizeDictionaryForMiniJSON (object dic)
	{
		string json = MiniJSON.Json.Serialize (dic);
		object normalize = MiniJSON.Json.Deserialize (json);
		return ShanghaiTools.ToSimpleDictionary (normalize);
	}
	
	public static bool isSystemLanguageJapanese ()
	{
		bool bRet = false;

#if UNITY_ANDROID

		AndroidJavaClass playerCls = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		AndroidJavaObject obj = playerCls.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject objResource = obj.Call<AndroidJavaObject>("getResources");
		AndroidJavaObject conf = objResource.Call<AndroidJavaObject> ("getConfiguration");
		AndroidJavaObject loc = conf.Get<AndroidJavaObject> ("locale");
		string lang = loc.Call<string> ("getLanguage");

		AndroidJavaClass localeClass = new AndroidJavaClass ("java/util/Locale");
		AndroidJavaObject localeObj = localeClass.CallStatic<AndroidJavaObject> ("getDefault");
		string langLocale = localeObj.Call<string> ("getLanguage");

		string langJapanese = localeClass.GetStatic<AndroidJavaObject> ("JAPANESE").Call<string> ("getLanguage");
		string langJapan = localeClass.GetStatic<AndroidJavaObject> ("JAPAN").Call<string> ("getLanguage");

		Debug.Log (string.Format ("[Language]FromConfig : {0} FromLocale : {1} JAPANESE : {2} JAPAN : {3}", lang, langLocale, langJapanese, langJapan));
		
		if (lang == langJapanese || lang == langJapan) {
			bRet = true;
		}

#endif
		return bRet;
	}
	
	/// <summary>
	/// TClassのComponentを持つGameObjectを生成します。
	/// 例) var script = ShanghaiTools.CreateGameobjectWithComponent<SampleScript>();
	/// </summary>
	/// <typeparam name="TClass">The 1st type parameter.</typeparam>
	public static TClass CreateGameobjectWithComponent<TClass>() where TClass : Component
	{
		var go = new GameObject() { name = typeof(TClass).Name };
		return go.AddComponent<TClass>();
	}
	
	public static string GetStringEndNumberAdding(string str, int add)
	{
		if(string.IsNullOrEmpty(str))
		{
			return null;
		}
		builder.Length = 0;
		for (int i = str.Length - 1; i >= 0; i--) {
			if (IsNumeric (str [i])) {
				builder.Insert (0, str [i]);		
			} else {
				break;	
			}
		}
		if(builder.Length == 0)
		{
			return str;	
		}
		string pre = str.Substring (0, str.Length - builder.Length);
		int num = ObnedorTools.ToInt (builder.ToString (), 0) + add;
		return pre + num.ToString ("D" + builder.Length.ToString ());
	}
	
	public static string GetStringEndNumberConvert(string str, int newNum)
	{
		if(string.IsNullOrEmpty(str))
		{
			return null;
		}
		builder.Length = 0;
		for (int i = str.Length - 1; i >= 0; i--) {
			if (IsNumeric (str [i])) {
				builder.Append (str [i]);		
			} else {
				break;	
			}
		}
		if(builder.Length == 0)
		{
			return str;	
		}
		string pre = str.Substring (0, str.Length - builder.Length);
		return pre + newNum.ToString ("D" + builder.Length.ToString ());
	}
	
	public static bool IsNumeric (char chara)
	{
		string str = chara.ToString ();
		return (Regex.IsMatch (str, @"[0-9]"));
	}
	
	public static float random10000 (float src)
	{
		if (rnd1000 == null) {
			rnd1000 = new MyRandom ();	
		}
		
		return src * rnd1000.Next (10000) / 10000.0f;
	}
	
	public static UnityEngine.Matrix4x4 makeRotationMatrix(UnityEngine.Vector3 Center, float Degree)
	{
		Quaternion rot = Quaternion.AngleAxis(Degree, Center);
		UnityEngine.Matrix4x4 ret = UnityEngine.Matrix4x4.identity;
		ret.SetTRS(UnityEngine.Vector3.zero, rot, UnityEngine.Vector3.one);
		return ret;
	}
}
