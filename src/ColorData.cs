/*
 * A ScriptableObject asset that stores named colors and named gradients in two serializable lists
 * and looks them up by linear name search, falling back to white when no entry matches.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ColorData : ScriptableObject
{
	[System.Serializable]
	public class ColorDataColumn
	{
		public string name = string.Empty;
		public Color color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

		public ColorDataColumn(){}
		public ColorDataColumn(string name , Color color)
		{
			Set(name, color);
		}
		
		public void Set(string name , Color color)
		{
			this.name = name;
			this.color = color;
		}
	}
	[System.Serializable]
	public class GradientDataColumn
	{
		public string name = string.Empty;
		public Gradient gradient = new Gradient();

		public GradientDataColumn(){}
		public GradientDataColumn(string name , Gradient gradient)
		{
			Set(name, gradient);
		}
		
		public void Set(string name , Gradient gradient)
		{
			this.name = name;
			this.gradient = gradient;
		}
	}

	public List<ColorDataColumn> data = new List<ColorDataColumn>();
	public List<GradientDataColumn> data2 = new List<GradientDataColumn>();

	/// <summary>
	/// Returns the color of the first entry whose name matches exactly, so with duplicate names the
	/// earlier one wins; an unknown name gives white.
	/// </summary>
	public Color GetColor(string name)
	{
		foreach(var d in data)
		{
			if(d.name == name)
				return d.color;
		}

		return Color.white;
	}
	public Gradient GetGradient(string name)
	{
		foreach(var d in data2)
		{
			if(d.name == name)
				return d.gradient;
		}

		// Reached only when no gradient entry has the name, and a new gradient is built on each
		// such miss.
		Gradient g = new Gradient();
		g.colorKeys[0].color = Color.white;
		g.colorKeys[1].color = Color.white;
		g.alphaKeys[0].alpha = 1.0f;		
		g.alphaKeys[1].alpha = 1.0f;

		return g;
	}
}
