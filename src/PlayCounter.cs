/*
 * Tracks a current value together with the highest value it has reached, and round-trips both
 * through a JSON object whose "current" and "max" fields are strings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using MiniJSON;

/// <summary>
/// 数字型の最大値を随時取得できる板
/// </summary>
public class PlayCounter<T> where T : IComparable<T>
{
    /// <summary>
    /// Both start at default(T), so for numbers Max starts at 0 and negative Current values never
    /// raise it.
    /// </summary>
    T _current = default(T);
    T _max = default(T);

    public T Current
    {
        get { return _current; }

        set {
            _current = value;
            // Setting 3, then 5, then 2 leaves Current at 2 and Max at 5.
            if (_current.CompareTo(_max) > 0) {
                _max = _current;
            }
        }
    }

    public T Max
    {
        get { return _max; }
        set { _max = value; }
    }

    public void ResetMax()
    {
        // Resets to default(T), not to the current value.
        _max = default(T);
    }

    public string GetJson()
    {
        var json = new Dictionary<string, object>();
        json.Add("current", _current.ToString());
        json.Add("max", _max.ToString());
        return Json.Serialize(json);
    }

    /// <summary>
    /// jsonをオブジェクトにデシリアライズ
    /// </summary>
    /// <returns><c>true</c>, if json was set, <c>false</c> otherwise.</returns>
    public bool SetJson(string json)
    {
        if (string.IsNullOrEmpty(json)) return false;

        Dictionary<string, object> obj = ShanghaiTools.ToSimpleDictionary(Json.Deserialize(json));
        if (obj == null || obj.Count == 0) return false;

        // A missing key or a string the type converter cannot parse ends here with false; if only
        // "max" fails, _current has already been replaced.
        try
        {
            _current = Parse(obj["current"]);
            _max     = Parse(obj["max"]);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError(e.Message);
            return false;
        }

        return true;
    }

    private T Parse(object obj)
    {
        T result = default(T);
        TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));
        
        if (converter != null)
        {
            result = (T)converter.ConvertFrom(obj);
        }

        return result;
    }
}
