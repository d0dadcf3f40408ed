using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Obnedor.UniLib
{
	/// <summary>
	/// Conversions for values decoded from JSON (long, double, string, bool, dictionaries and
	/// lists) and a prefab helper. The conversions are extension methods as well, so both
	/// ObnedorTools.ToInt(x, 0) and x.ToInt(0) work.
	/// </summary>
	public static class ObnedorTools
	{
		/// <summary>
		/// A number is truncated, a bool gives 1 or 0, and text is parsed; anything else,
		/// including null, gives def.
		/// </summary>
		public static int ToInt(this object obj, int def = 0)
		{
			double value;
			if (!TryGetNumber(obj, out value))
			{
				return def;
			}
			if (value > int.MaxValue || value < int.MinValue)
			{
				return def;
			}
			return (int)value;
		}

		public static float ToFloat(this object obj, float def = 0f)
		{
			double value;
			return TryGetNumber(obj, out value) ? (float)value : def;
		}

		/// <summary>
		/// Text "true"/"false" in any case is read as a bool; any other number or numeric text
		/// is true when it is not 0.
		/// </summary>
		public static bool ToBool(this object obj, bool def = false)
		{
			if (obj is bool)
			{
				return (bool)obj;
			}
			bool flag;
			if (obj is string && bool.TryParse((string)obj, out flag))
			{
				return flag;
			}
			double value;
			return TryGetNumber(obj, out value) ? value != 0.0 : def;
		}

		/// <summary>
		/// The JSON object as a dictionary, or null when obj is not one.
		/// </summary>
		public static Dictionary<string, object> ToSimpleDictionary(this object obj)
		{
			return obj as Dictionary<string, object>;
		}

		/// <summary>
		/// The JSON array with each element cast to T, or null when obj is not an array.
		/// </summary>
		public static List<T> ToList<T>(this object obj)
		{
			if (obj is List<T>)
			{
				return (List<T>)obj;
			}
			var list = obj as List<object>;
			if (list == null)
			{
				return null;
			}
			return list.ConvertAll(item => (T)item);
		}

		/// <summary>
		/// Instantiates prefab under parent, on the parent's layer (GameObjectExtension.AddChild).
		/// </summary>
		public static GameObject AddChild(GameObject parent, GameObject prefab, bool resetTransform)
		{
			return GameObjectExtension.AddChild(parent, prefab, resetTransform);
		}

		private static bool TryGetNumber(object obj, out double value)
		{
			value = 0.0;
			if (obj == null)
			{
				return false;
			}
			if (obj is bool)
			{
				value = (bool)obj ? 1.0 : 0.0;
				return true;
			}
			if (obj is string)
			{
				return double.TryParse(((string)obj).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
			}
			if (obj is System.IConvertible)
			{
				try
				{
					value = System.Convert.ToDouble(obj, CultureInfo.InvariantCulture);
					return true;
				}
				catch (System.Exception)
				{
					return false;
				}
			}
			return false;
		}
	}
}
