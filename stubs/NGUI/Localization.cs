// Stands in for NGUI's Localization and UILocalize.
//
// The texts come from the TextAsset "Localization" in Resources (Resources/Localization.txt), a
// CSV file: the first line names the columns, `KEY,Japanese,English,...`; each other line is a
// key and its text in each language. A field may be quoted ("..." with "" for a quote) to hold
// commas or line breaks; `\n` in a text is a line break. Localization.language selects the
// column by its header name (Unity's SystemLanguage names); until it is set, or when no column
// has that name, the first language column is used. Setting the language reads the file again.
// A key that is missing gives the key itself.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
	static Dictionary<string, string[]> mDictionary;
	static string[] mLanguages;
	static string mLanguage;

	public static string language
	{
		get { return mLanguage; }
		set
		{
			mDictionary = null;
			if (mLanguage == value) return;
			mLanguage = value;
			// The shown texts follow the new language.
			foreach (UILocalize loc in Object.FindObjectsOfType<UILocalize>())
				loc.gameObject.SendMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
		}
	}

	public static string Get(string key)
	{
		if (key == null) return null;
		Load();
		string[] values;
		if (!mDictionary.TryGetValue(key, out values)) return key;
		int column = System.Array.IndexOf(mLanguages, mLanguage);
		if (column < 0) column = 0;
		return column < values.Length ? values[column] : key;
	}

	static void Load()
	{
		if (mDictionary != null) return;
		mDictionary = new Dictionary<string, string[]>();
		mLanguages = new string[0];
		var asset = Resources.Load<TextAsset>("Localization");
		if (asset == null) return;
		List<List<string>> rows = ReadCsv(asset.text);
		if (rows.Count == 0) return;
		mLanguages = rows[0].GetRange(1, rows[0].Count - 1).ToArray();
		for (int i = 1; i < rows.Count; i++)
		{
			List<string> row = rows[i];
			if (row.Count < 2 || row[0].Length == 0) continue;
			mDictionary[row[0]] = row.GetRange(1, row.Count - 1).ConvertAll(v => v.Replace("\\n", "\n")).ToArray();
		}
	}

	static List<List<string>> ReadCsv(string text)
	{
		var rows = new List<List<string>>();
		var row = new List<string>();
		var field = new StringBuilder();
		bool quoted = false;
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (quoted)
			{
				if (c != '"') field.Append(c);
				else if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
				else quoted = false;
			}
			else if (c == '"') quoted = true;
			else if (c == ',') { row.Add(field.ToString()); field.Clear(); }
			else if (c == '\n' || c == '\r')
			{
				if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
				row.Add(field.ToString()); field.Clear();
				if (row.Count > 1 || row[0].Length > 0) rows.Add(row);
				row = new List<string>();
			}
			else field.Append(c);
		}
		row.Add(field.ToString());
		if (row.Count > 1 || row[0].Length > 0) rows.Add(row);
		return rows;
	}
}

// Shows the text of its key, in the current language, on the label (or as the sprite name)
// of its object; with no key, the label's own text is the key.
public class UILocalize : MonoBehaviour
{
	public string key;

	bool mStarted;

	void Start()
	{
		mStarted = true;
		OnLocalize();
	}

	void OnEnable()
	{
		if (mStarted) OnLocalize();
	}

	void OnLocalize()
	{
		UILabel label = GetComponent<UILabel>();
		if (string.IsNullOrEmpty(key) && label != null) key = label.text;
		if (string.IsNullOrEmpty(key)) return;
		string text = Localization.Get(key);
		if (label != null) label.text = text;
		else
		{
			UISprite sprite = GetComponent<UISprite>();
			if (sprite != null) sprite.spriteName = text;
		}
	}
}
