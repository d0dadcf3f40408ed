/*
 * Owns the four shadow sprites, A to D, drawn for one seltaro, and decides which of them show.
 * CreateShadows builds them hidden, and setTop, setRightA and setRightB write shadowFlags. The
 * alpha setter then gives flagged sprites the new alpha and unflagged ones 0, while m_color
 * recolors only flagged ones. The flag setters overwrite shared slots, so the last call wins:
 * setRightB(true) then setTop(false) turns A back on but leaves B and C off. No setter touches D.
 */
using UnityEngine;
using ShanghaiLib;

public class SeltaroShadowObject : MonoBehaviour {

	public const float SELTARO_SHADOW_OFSET_X = 9.5f;
	public const float SELTARO_SHADOW_OFSET_Y = 10.0f;
	
	/// <summary>
	/// Slot indices shared by shadowSprites and shadowFlags.
	/// </summary>
	private const int	SHADOW_A_ID       = 0;
	private const int	SHADOW_B_ID       = 1;
	private const int	SHADOW_C_ID       = 2;
	private const int	SHADOW_D_ID       = 3;
	
	/// <summary>
	/// Public copies of the last values given to setTop, setRightA and setRightB.
	/// </summary>
	public bool topFlag;
	public bool rightAFlag;
	public bool rightBFlag;
	
	private UIAnchor mMyAnchor;
	private Vector3 _localScale;
	private Vector3 _localPosition;
	private float _depth;
	private bool _setTop;
	private bool _setRightA;
	private bool _setRightB;
	
	private float _alpha = 1.0f;
	public float alpha {
		get {
			return _alpha;	
		}
		set {
			// Flags are applied only when alpha changes, so a flag set later takes effect once
			// alpha is given a different value.
			if(_alpha != value)
			{
				_alpha = value;
				for(int i = 0; i < 4; i++)
				{
					if((shadowSprites[i] != null)&&shadowFlags[i])
					{
						shadowSprites[i].alpha = value;
					}
					else if(!shadowFlags[i])
					{
						shadowSprites[i].alpha = 0;
					}
				}
			}
		}
	}
	
	private Color _color = Color.white;
	public Color m_color {
		get {
			return _color;	
		}
		set {
			// Copied per channel into the backing field; unflagged sprites keep their previous
			// color.
			_color.r = value.r;
			_color.g = value.g;
			_color.b = value.b;
			_color.a = value.a;
			for(int i = 0; i < 4; i++)
			{
				if((shadowSprites[i] != null)&&shadowFlags[i])
				{
					shadowSprites[i].color = _color;
				}
			}
		}
	}
	
	public Vector3 localScale {
		get {
			return _localScale;
		}
		set {
			_localScale = value;
		}
	}
	
	public Vector3 localPosition {
		get {
			return _localPosition;
		}
		set {
			_localPosition = value;
		}
	}
	
	public float Depth {
		get {
			return _depth;
		}
		// Sprites go one below the value, truncated to int, so 10.6 gives 9. Before CreateShadows
		// the slots are null and this throws.
		set {
			_depth = value;
			shadowSprites[SHADOW_A_ID].depth = (int)(_depth - 1);
			shadowSprites[SHADOW_B_ID].depth = (int)(_depth - 1);
			shadowSprites[SHADOW_C_ID].depth = (int)(_depth - 1);
			shadowSprites[SHADOW_D_ID].depth = (int)(_depth - 1);
		}
	}

	public bool setTop {
		set {
			_setTop	= value;
			topFlag = value;
			if(_setTop)
			{
				shadowFlags[SHADOW_A_ID] = false; //A
			}
			else
			{
				shadowFlags[SHADOW_A_ID] = true; //A
			}
		}
	}

	public bool setRightA {
		set {
			_setRightA	= value;
			rightAFlag = value;
			if(_setRightA)
			{
				shadowFlags[SHADOW_A_ID] = false; //A
				shadowFlags[SHADOW_B_ID] = false; //B
			}
			else
			{
				shadowFlags[SHADOW_A_ID] = true; //A
				shadowFlags[SHADOW_B_ID] = true; //B
			}
		}
	}

	public bool setRightB {
		set {
			_setRightB	= value;
			rightBFlag = value;
			if(_setRightB)
			{
				shadowFlags[SHADOW_A_ID] = false; //A
				shadowFlags[SHADOW_B_ID] = false; //B
				shadowFlags[SHADOW_C_ID] = false; //C
			}
			else
			{
				shadowFlags[SHADOW_A_ID] = true; //A
				shadowFlags[SHADOW_B_ID] = true; //B
				shadowFlags[SHADOW_C_ID] = true; //C
			}
		}
	}
	
	/// <summary>
	/// Filled by CreateShadows at the SHADOW_*_ID slots.
	/// </summary>
	private UISprite[] shadowSprites = new UISprite[4];
	
	/// <summary>
	/// true means the sprite takes the alpha and color set later; false means alpha holds it at 0.
	/// </summary>
	public bool[]	   shadowFlags = new bool[4];
		
	/// <summary>
	/// Skips empty slots, so it does nothing for slots not yet created or cleared by OnDestroy.
	/// </summary>
	public void MakePixelPerfect()
	{
		for(int i = 0; i < 4; i++)
		{
			if ( shadowSprites[i] != null ) 
			{
				shadowSprites[i].MakePixelPerfect();
			}
		}
	}
	
	public void MarkAsChanged ()
	{
		for(int i = 0; i < 4; i++)
		{
			if ( shadowSprites[i] != null ) 
			{
				shadowSprites[i].MarkAsChanged ();
			}
		}
	}
	
	/// <summary>
	/// Builds four shadow sprites under one new child of the parent. They start at alpha 0, so
	/// nothing shows until alpha is set, and all flags start true. Names embed the depth with three
	/// digits; depth 7 gives "seltaro007(...)".
	/// </summary>
	public GameObject CreateShadows(GameObject parent, SeltaroObject seltaro, UIAtlas atlas, int depth)
	{
		GameObject seltaroDisplayObject = NGUITools.AddChild(parent);
		seltaroDisplayObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			
		// Added at depth int.MaxValue and then set to the given depth, unlike the Depth setter,
		// which places shadows one below.
		shadowSprites[SHADOW_A_ID] = NGUITools.AddSprite(seltaroDisplayObject, atlas, "pai_shadow_a", int.MaxValue);
		shadowSprites[SHADOW_A_ID].MarkAsChanged ();
		shadowSprites[SHADOW_A_ID].gameObject.name = string.Format ("seltaro{0:000}({1}:{2})", depth, seltaro.type.Category, seltaro.type.Value);
		shadowSprites[SHADOW_A_ID].depth = depth;
		shadowSprites[SHADOW_A_ID].alpha = 0;
		shadowFlags[SHADOW_A_ID] = true;
		
		shadowSprites[SHADOW_B_ID] = NGUITools.AddSprite(seltaroDisplayObject, atlas, "pai_shadow_b", int.MaxValue);
		shadowSprites[SHADOW_B_ID].MarkAsChanged ();
		shadowSprites[SHADOW_B_ID].gameObject.name = string.Format ("seltaro{0:000}({1}:{2})", depth, seltaro.type.Category, seltaro.type.Value);
		shadowSprites[SHADOW_B_ID].depth = depth;
		shadowSprites[SHADOW_B_ID].alpha = 0;
		shadowFlags[SHADOW_B_ID] = true;
		
		shadowSprites[SHADOW_C_ID] = NGUITools.AddSprite(seltaroDisplayObject, atlas, "pai_shadow_c", int.MaxValue);
		shadowSprites[SHADOW_C_ID].MarkAsChanged ();
		shadowSprites[SHADOW_C_ID].gameObject.name = string.Format ("seltaro{0:000}({1}:{2})", depth, seltaro.type.Category, seltaro.type.Value);
		shadowSprites[SHADOW_C_ID].depth = depth;
		shadowSprites[SHADOW_C_ID].alpha = 0;
		shadowFlags[SHADOW_C_ID] = true;
		
		shadowSprites[SHADOW_D_ID] = NGUITools.AddSprite(seltaroDisplayObject, atlas, "pai_shadow_d", int.MaxValue);
		shadowSprites[SHADOW_D_ID].MarkAsChanged ();
		shadowSprites[SHADOW_D_ID].gameObject.name = string.Format ("seltaro{0:000}({1}:{2})", depth, seltaro.type.Category, seltaro.type.Value);
		shadowSprites[SHADOW_D_ID].depth = depth;
		shadowSprites[SHADOW_D_ID].alpha = 0;
		shadowFlags[SHADOW_D_ID] = true;
		// Keeps the backing field in step with the sprites, so a later nonzero alpha counts as a
		// change and applies the flags.
		_alpha = 0;
		
		return seltaroDisplayObject;
	}
	
	// Use this for initialization
	void Start () {
		// Start runs after CreateShadows and any setTop or setRight calls made in the same frame.
		// Only flags of shadows not yet created are reset here, so those calls are kept.
		for(int i = 0; i < 4; i++)
		{
			if(shadowSprites[i] == null)
			{
				shadowFlags[i] = true;
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	/// <summary>
	/// Only drops the references; the sprite objects themselves are not destroyed here.
	/// </summary>
	public void OnDestroy()
	{
		for(int i = 0; i < 4; i++)
		{
			shadowSprites[i] = null;
		}
	}

}
