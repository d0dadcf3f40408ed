using UnityEngine;

/// <summary>
/// Text drawn with a sprite font: one child UISprite, named "Sprite", for each character, whose
/// sprite is the prefix followed by the character (e.g. "num_" and "7" give "num_7"). The
/// characters are centred on the object, spacing apart. A change of text or depth sets
/// hadChanged, and the sprites are rebuilt on the next Update (or when "Update" is sent).
/// </summary>
public class UICustomFontLabel : MonoBehaviour
{
	[SerializeField]
	private UIAtlas atlas;

	[SerializeField]
	private string spritePrefix = string.Empty;

	[SerializeField]
	private float spacing = 20f;

	[SerializeField]
	private string mText = string.Empty;

	[SerializeField]
	private int mDepth = 0;

	public bool hadChanged = true;

	public string text
	{
		get { return mText; }
		set
		{
			if (value == null)
			{
				value = string.Empty;
			}
			if (mText != value)
			{
				mText = value;
				hadChanged = true;
			}
		}
	}

	public int depth
	{
		get { return mDepth; }
		set
		{
			if (mDepth != value)
			{
				mDepth = value;
				hadChanged = true;
			}
		}
	}

	private void Update()
	{
		if (!hadChanged)
		{
			return;
		}
		hadChanged = false;
		Rebuild();
	}

	private void Rebuild()
	{
		Transform root = transform;
		for (int i = 0; i < mText.Length; i++)
		{
			UISprite glyph = (i < root.childCount) ? root.GetChild(i).GetComponent<UISprite>() : null;
			if (glyph == null)
			{
				glyph = CreateGlyph();
			}
			glyph.gameObject.SetActive(true);
			if (atlas != null)
			{
				glyph.atlas = atlas;
			}
			glyph.spriteName = spritePrefix + mText[i];
			glyph.depth = mDepth;
			glyph.transform.localPosition = new Vector3((i - (mText.Length - 1) * 0.5f) * spacing, 0f, 0f);
		}
		for (int i = mText.Length; i < root.childCount; i++)
		{
			root.GetChild(i).gameObject.SetActive(false);
		}
	}

	// A copy of the first glyph when there is one, else a new sprite.
	private UISprite CreateGlyph()
	{
		GameObject go;
		if (transform.childCount > 0 && transform.GetChild(0).GetComponent<UISprite>() != null)
		{
			go = Instantiate(transform.GetChild(0).gameObject);
		}
		else
		{
			go = new GameObject();
			go.AddComponent<UISprite>();
		}
		go.name = "Sprite";
		go.layer = gameObject.layer;
		go.transform.parent = transform;
		go.transform.localScale = Vector3.one;
		return go.GetComponent<UISprite>();
	}
}
