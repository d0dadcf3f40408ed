/*
 * Draws one ShanghaiLib SeltaroObject as an NGUI tile and turns taps into game callbacks. Create
 * builds a child GameObject under a panel holding a face sprite, up to four shadow sprites and a
 * focus sprite with a pulsing TweenAlpha, then attaches this component and places it through
 * SetPosition. Flags such as hint, selection, face-down, question and greyed-out choose the face
 * sprite name, the face tint and whether the focus sprite shows. Statics shared by all tiles are
 * the sprite index table and curve data, loaded on the first Create, and notShadow, which each
 * Create overwrites. The focus helpers use sprite6TA, which only Create assigns.
 */
using ShanghaiLib;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 牌１枚の表示
/// </summary>
public class SeltaroDisplayObject : MonoBehaviour
{
	/// <summary>
	/// Shared by every instance, so LocalDatabaseInitialize builds the table and loads the curve
	/// data only on the first Create.
	/// </summary>
	private static bool isFirstCreate = true;


	/// <summary>
	/// Inspector-visible copy of the logic tile's id, pair, item, category and value; only Create
	/// fills it.
	/// </summary>
	[Serializable]
	public class SeltaroObjectParm
	{
		public int ID;
		public int pairID;
		public SeltaroShadowObject shadowScript;
		public int item;
		public String type;
		public int value;
	}

	/// <summary>
	/// タッチ時に呼ばれるデリゲート.
	/// </summary>
	public delegate bool InputCallback(SeltaroDisplayObject seltaro);

	private const String FUSE_SPRITE_NAME = "pai_c_043";		//伏せ牌.
	private const String QUESTION_SPRITE_NAME = "pai_hatena_01"; //クエスチョン牌.
	/// <summary>
	/// Respone uses these as the local scale of the face and focus sprites before MakePixelPerfect
	/// resizes them.
	/// </summary>
	private const float SELTARO_WIDTH = 86;
	private const float SELTARO_HEIGHT = 108;
  // Sprite画像幅からはみ出していて、Sprite Transform Widthに加えるはみ出し分
  private const float SELTARO_WTHICK = 12;
  // Sprite画像高さからはみ出していて、Sprite Transform Heightに加えるはみ出し分
  private const float SELTARO_HTHICK = 12;
  // sprite同士の色のズレを透明にして補完する
  private const float SELTARO_WZURE = 3;
  private const float SELTARO_HZURE = 4;
  // Transform SizeにHAI_WTHICKを加える
  private const float SELTARO_WIDTH2 = SELTARO_WIDTH + (SELTARO_WTHICK + SELTARO_WZURE); // 93
  // Transform SizeにHAI_HTHICKを加える
  private const float SELTARO_HEIGHT2 = SELTARO_HEIGHT + (SELTARO_HTHICK + SELTARO_HZURE); // 115

  /// <summary>
  /// Create places each shadow at (8.5 + pos.x, -8.5 + pos.y); for shadow A that gives (9.8,
  /// -10.85).
  /// </summary>
  private const float SELTARO_SHADOW_OFSET_X = 8.5f;
	private const float SELTARO_SHADOW_OFSET_Y = 8.5f;

	// 牌が重なっている状態の時に影になっている箇所の赤色.
	// 上と重なっている箇所の赤色にあたるもの？.
	private const int SHADOW_A_ID = 0;
	// 牌の左下が一つかけている時の赤色.
	private const int SHADOW_B_ID = 1;
	// 右上と重なっている箇所の赤色にあたるもの？.
	private const int SHADOW_C_ID = 2;
	// 左下にあたる箇所の赤い部分.
	private const int SHADOW_D_ID = 3;

	private static Vector3 SHADOW_A_POS = new Vector3(1.3f, -2.35f, 0);
	private static Vector3 SHADOW_B_POS = new Vector3(0.75f, -1.05f, 0);
	private static Vector3 SHADOW_C_POS = new Vector3(0.75f, -0.95f, 0);
	private static Vector3 SHADOW_D_POS = new Vector3(0.6f, -1f, 0);

	/// <summary>
	/// SELECT_COLOR and HINT_COLOR tint the focus sprite; NORMAL_COLOR is set on it whenever focus
	/// is hidden.
	/// </summary>
	private static Color NORMAL_COLOR = Color.white;
	private static Color SELECT_COLOR = new Color(0.4039216f, 1f, 0f, 1f);
	private static Color HINT_COLOR = Color.red;
	private static Color RESERVE_COLOR = new Color(0f, 0.6666667f, 1f, 1f);
	private static Color STACKING_COLOR = new Color(0.7843137f, 0.372549f, 1f, 1f);


	public SeltaroShadowObject shadowScript;

	/// <summary>
	/// Face tint while isDontGet is true.
	/// </summary>
	Color Light_Gray = new Color(0.6f, 0.6f, 0.6f);
	/// <summary>
	/// Cached face color; the m_color setter always takes its alpha from the face sprite.
	/// </summary>
	Color _color = NORMAL_COLOR;
	Vector3 _offset = Vector3.zero;

	/// <summary>
	/// タッチ時に呼ばれるデリゲート.
	/// </summary>
	public InputCallback onPress = null;

	/// <summary>
	/// Logic tile that supplies board coordinates, neighbour links, isAlive, isSelectable, item and
	/// displayType.
	/// </summary>
	public ShanghaiLib.SeltaroObject seltaroObject;

	[SerializeField] SeltaroObjectParm seltaroObjectParm;

	bool _isHint = false;
	bool _isDontGet = false;
	bool _isReserveSeltaro = false;
	bool _isStackingSeltaro = false;

	UISprite _sprite = null;
	UISprite _sprite2 = null;
	UISprite _sprite3 = null;
	UISprite _sprite4 = null;
	UISprite _sprite5 = null;
	UISprite _sprite6 = null;
	/// <summary>
	/// Pulsing alpha tween on the focus sprite; its enabled flag is what ShowFocus, HideFocus and
	/// isFuse treat as "focus is visible".
	/// </summary>
	TweenAlpha sprite6TA = null;

	/// <summary>
	/// Last value given to the alpha setter; the focus sprite copies it.
	/// </summary>
	float _alpha = 0f;

	/// <summary>
	/// Holds whether focus was visible before the last isFuse change, so turning the tile face-up
	/// again can restore it.
	/// </summary>
	bool _isFocus = false;
	/// <summary>
	/// True while a tap coroutine runs; OnPress skips the bounce for unselectable tiles and
	/// KillDelay waits while it is set.
	/// </summary>
	bool isAnimate = false;

	public bool isHint
	{
		get{
			return _isHint;
		}
		set{
			// Only a real change is applied. Turning the hint off resets the focus to NORMAL_COLOR
			// and hides it, whatever showed it.
			if(_isHint != value){	//変更された時のみ処理を通す
				_isHint = value;
				if(_isHint){
					m_focus_color = HINT_COLOR;
					ShowFocus();
				}else{
					m_focus_color = NORMAL_COLOR;
					HideFocus();
				}

			}
		}
	}

	public bool isAlive{
		get { return seltaroObject.isAlive; }
	}

	public bool isSelectable{
		get { return seltaroObject.isSelectable; }
	}

	public bool isDontGet{
		get {
			return _isDontGet;
		}
		set {
			_isDontGet = value;
			// Goes through m_color, so only RGB changes and the face keeps its current alpha.
			if (_isDontGet) {
				m_color = Light_Gray;
			} else {
				m_color = NORMAL_COLOR;
			}
		}
	}

	/// <summary>
	/// リザーブの牌の時はtrueを返し、リザーブ状態のセットをできるようにしている
	/// </summary>
	public bool isReserveSeltaro{
		get{
			return _isReserveSeltaro;
		}
		set{}
	}

	/// <summary>
	/// 積み牌判定用プロパティです。積まれている時はセットします
	/// </summary>
	public bool isStackingSeltaro{
		get{ return _isStackingSeltaro; }
		set { }
	}

	public Color m_color{
		get{
			return _color;
		}

		// Copies RGB only and takes alpha from sprite.alpha so a fade is not undone; it writes
		// _sprite directly, so the face sprite must already be assigned.
		private set{
			_color.r = value.r;
			_color.g = value.g;
			_color.b = value.b;
			_color.a = sprite.alpha;
			_sprite.color = _color;
		}
	}

	public Color m_focus_color{
		get{
			return sprite6.color;
		}

		// Keeps the focus sprite's current alpha so a tint change does not jump the pulse.
		private set{
			Color c = value;
			c.a = sprite6.alpha;
			_sprite6.color = c;
		}
	}

	/// <summary>
	/// 表示オフセットの取得設定
	/// </summary>
	public Vector3 offset{
		get{
			return _offset;
		}
		set{
			// Repositions only on a change; SetPosition adds the offset after the board mapping.
			if(_offset != value){
				_offset = value;
				SetPosition(this);
			}
		}
	}

	/// <summary>
	/// 牌本体描画用UISprite
	/// </summary>
	public UISprite sprite{
		get{
			// Falls back to a UISprite on this GameObject when none has been assigned; Create
			// assigns the child face sprite.
			if(_sprite == null){
				_sprite = gameObject.GetComponent<UISprite>();
			}
			return _sprite;
		}
		private set{
			_sprite = value;
		}
	}

	/// <summary>
	/// 影用UISprite
	/// </summary>
	public UISprite sprite2{
		get{
			// Create sets this to null when the tile has nothing below it, so every caller checks
			// for null before use.
			if(_sprite2 == null){
				_sprite2 = gameObject.GetComponent<UISprite>();
			}
			return _sprite2;
		}
		private set{
			_sprite2 = value;
		}
	}

	/// <summary>
	/// 影用UISprite
	/// </summary>
	public UISprite sprite3{
		get{
			if(_sprite3 == null){
				_sprite3 = gameObject.GetComponent<UISprite>();
			}
			return _sprite3;
		}
		private set{
			_sprite3 = value;
		}
	}

	/// <summary>
	/// 影用UISprite
	/// </summary>
	public UISprite sprite4{
		get{
			if(_sprite4 == null){
				_sprite4 = gameObject.GetComponent<UISprite>();
			}
			return _sprite4;
		}
		private set{
			_sprite4 = value;
		}
	}

	/// <summary>
	/// 影用UISprite
	/// </summary>
	public UISprite sprite5{
		get{
			if(_sprite5 == null){
				_sprite5 = gameObject.GetComponent<UISprite>();
			}
			return _sprite5;
		}
		private set{
			_sprite5 = value;
		}
	}

	/// <summary>
	/// 選択時等の背景表示用UISprite
	/// </summary>
	public UISprite sprite6{
		get{
			if(_sprite6 == null){
				_sprite6 = gameObject.GetComponent<UISprite>();
			}
			return _sprite6;
		}
		private set{
			_sprite6 = value;
		}
	}

	public float alpha{
		get{
			return _alpha;
		}
		set{
			// The face always gets the value. Each shadow gets it only when its shadowFlags entry
			// is true, otherwise 0. For value 0.5 and flags {true, false, true, true}, sprite2,
			// sprite4 and sprite5 get 0.5 and sprite3 gets 0.
			_alpha = value;
			sprite.alpha = value;
			if(sprite2 != null){
				if(shadowScript.shadowFlags[SHADOW_A_ID] == true){
					sprite2.alpha = value;
				}else{
					sprite2.alpha = 0;
				}
			}
			if(sprite3 != null){
				if(shadowScript.shadowFlags[SHADOW_B_ID] == true){
					sprite3.alpha = value;
				}else{
					sprite3.alpha = 0;
				}
			}
			if(sprite4 != null){
				if(shadowScript.shadowFlags[SHADOW_C_ID] == true){
					sprite4.alpha = value;
				}else{
					sprite4.alpha = 0;
				}
			}
			if(sprite5 != null){
				if(shadowScript.shadowFlags[SHADOW_D_ID] == true){
					sprite5.alpha = value;
				}else{
					sprite5.alpha = 0;
				}
			}
			// Reads the property just written, so the focus sprite matches the face.
			sprite6.alpha = alpha;
		}
	}

	/// <summary>
	/// Set together with isFuse or isQuestion from the logic tile's isFuse; it does not change any
	/// sprite itself.
	/// </summary>
	public bool isBack { get; private set; }

	bool _isFuse = false;
	public bool isFuse{
		get{
			return _isFuse;
		}
		set{
			if(_isFuse != value){
				// Taken before the change: for a tile selected and then turned face-down, this is
				// true, HideFocus runs, and _isFocus keeps true so turning face-up again calls
				// ShowFocus.
				bool focus_flag = sprite6TA.enabled;
				_isFuse = value;
				if(sprite != null){
					if(_isFuse){
						sprite.spriteName = FUSE_SPRITE_NAME;
						HideFocus();
					}else{
						// Item tiles (item > 0) get their special sprite back through
						// SpecialhaiDisplay instead of the display-type sprite.
						if(seltaroObject.item == 0)
						{
							sprite.spriteName = GetSpriteName(seltaroObject.displayType, false);
						}
						else
						{
							SpecialhaiDisplay(this, seltaroObject.item);
						}

						if(_isFocus){
							ShowFocus();
						}
					}
				}
				_isFocus = focus_flag;
            }
        }
	}
    /// <summary>
    /// クエスチョン牌判別（_isFuse使ってます）
    /// </summary>
    public bool isQuestion {
        // Shares _isFuse with isFuse, so setting either one changes the other's change check. This
        // setter touches neither focus nor item sprites.
        get {
            return _isFuse;
        }
        set {
            if (_isFuse != value) {
                _isFuse = value;
                if (sprite != null) {
                    if (_isFuse) {
                        sprite.spriteName = QUESTION_SPRITE_NAME;
                    } else {
                        sprite.spriteName = GetSpriteName(seltaroObject.displayType, false);
                    }
                }
            }
        }
    }

	void OnPress(bool flag){
		// NGUI sends true on press and false on release; only the press is handled.
		if(flag == false){	//戻りだったら何もしない
			return;
		}

		//タッチ可能であれば処理を通す
		if(seltaroObject.isSelectable == true && onPress != null){

			onPress(this);
  }
  //タッチ時のアニメーション
  else if (seltaroObject.isSelectable == false && isAnimate == false)
  {
    this.transform.localScale = new Vector3(1, 1, 1);
    base.StartCoroutine(TapAnimarionNotSelectable());
  }
}

/// <summary>
/// リザーブ配置牌用タップアニメーション
/// </summary>
public void SeltaroAnimationUnselectable()
{
  // Same bounce as an unselectable tap, started without the selectable or isAnimate checks.
  this.transform.localScale = new Vector3(1, 1, 1);
  base.StartCoroutine(TapAnimarionNotSelectable());
}


/// <summary>
/// Removes leftover color and scale tweens, reapplies colors, waits a frame, starts the
/// curve-driven color tween, snaps sprites, waits a frame, then shrinks to 95% and tweens back.
/// Each tween removes itself and snaps the sprites again when it finishes.
/// </summary>
System.Collections.IEnumerator TapAnimarionNotSelectable()
{
  // 押された牌のタップアニメーション削除
  Obnedor.TweenColorMultipleWithChildren[] tweens = gameObject.GetComponents<Obnedor.TweenColorMultipleWithChildren>();
  if (tweens != null && tweens.Length > 0)
  {
    foreach (Obnedor.TweenColorMultipleWithChildren t in tweens)
    {
      Destroy(t);
    }
  }
  TweenScale[] tweens2 = gameObject.GetComponents<TweenScale>();
  if (tweens2 != null && tweens2.Length > 0)
  {
    foreach (TweenScale t in tweens2)
    {
      Destroy(t);
    }
  }

  isAnimate = true;

  // Counts started tweens; each finish callback decrements it.
  int tweencount = 0;
  // Focus and face tints are set back to what the flags imply before the color tween starts.
  if (_isHint == true)
  {
    m_focus_color = HINT_COLOR;
  }
  else
  {
    m_focus_color = NORMAL_COLOR;
  }
  if (isDontGet)
  {
    m_color = Light_Gray;
  }
  else
  {
    m_color = Color.white;
  }

  // animationDataはAwakeで初期化してるので、
  // Awakeで参照できない場合のために、
  // delegateのonFinishの前にインスタンスが入ってるか確認する
  yield return null;

  // animationData comes from Resources in LocalDatabaseInitialize and holds the duration, color
  // and curve.
  UITweener tw = Obnedor.TweenColorMultipleWithChildren.Begin(gameObject, animationData.time, animationData.color);
  tw.animationCurve = animationData.curve;
  tweencount = tweencount + 1;
  EventDelegate.Add(tw.onFinished, LambdaCallback.Create(this.gameObject, () =>
  {
    Destroy(tw);

    this.sprite.MakePixelPerfect();
    if (sprite2 != null)
    {
      this.sprite2.MakePixelPerfect();
    }
    if (sprite3 != null)
    {
      this.sprite3.MakePixelPerfect();
    }
    if (sprite4 != null)
    {
      this.sprite4.MakePixelPerfect();
    }
    if (sprite5 != null)
    {
      this.sprite5.MakePixelPerfect();
    }
    if (sprite6 != null)
    {
      this.sprite6.MakePixelPerfect();
    }

    tweencount = tweencount - 1;
  }));

  // Delegateの後に描画, Animation開始前のフレーム数が描画される。
  // アニメーション開始前の状態で正しく描画されない
  // Anchorの影響で牌が絵柄１px分ずれるためpixel変更を行う
  this.sprite.MakePixelPerfect();
  if (sprite2 != null)
  {
    this.sprite2.MakePixelPerfect();
  }
  if (sprite3 != null)
  {
    this.sprite3.MakePixelPerfect();
  }
  if (sprite4 != null)
  {
    this.sprite4.MakePixelPerfect();
  }
  if (sprite5 != null)
  {
    this.sprite5.MakePixelPerfect();
  }
  if (sprite6 != null)
  {
    this.sprite6.MakePixelPerfect();
  }

  //アニメーション
  Vector3 base_scale = transform.localScale;
  yield return null;

  // With a base scale of (1,1,1) the tile jumps to 0.95 and tweens back to 1 over 0.05 s.
  this.transform.localScale = base_scale * 0.95f;
  TweenScale ts = TweenScale.Begin(this.gameObject, 0.05f, base_scale);
  tweencount = tweencount + 1;
  EventDelegate.Add(ts.onFinished, LambdaCallback.Create(this.gameObject, () =>
  {
    Destroy(ts);

    this.sprite.MakePixelPerfect();
    if (sprite2 != null)
    {
      this.sprite2.MakePixelPerfect();
    }
    if (sprite3 != null)
    {
      this.sprite3.MakePixelPerfect();
    }
    if (sprite4 != null)
    {
      this.sprite4.MakePixelPerfect();
    }
    if (sprite5 != null)
    {
      this.sprite5.MakePixelPerfect();
    }
    if (sprite6 != null)
    {
      this.sprite6.MakePixelPerfect();
    }

    tweencount = tweencount - 1;
  }));
  // The loop ends on its first pass, so isAnimate is false as soon as the scale tween has been
  // started.
  while (tweencount > 0)
  {
    isAnimate = false;
    break;
  }
  isAnimate = false;
}

/// <summary>
/// Same shrink-and-return as the unselectable bounce without the color tween; isAnimate is cleared
/// only in the tween's finish callback.
/// </summary>
System.Collections.IEnumerator TapAnimationSelectable()
{
  sprite.MakePixelPerfect();
  if (sprite2 != null)
  {
    this.sprite2.MakePixelPerfect();
  }
  if (sprite3 != null)
  {
    this.sprite3.MakePixelPerfect();
  }
  if (sprite4 != null)
  {
    this.sprite4.MakePixelPerfect();
  }
  if (sprite5 != null)
  {
    this.sprite5.MakePixelPerfect();
  }
  if (sprite6 != null)
  {
    this.sprite6.MakePixelPerfect();
  }
  isAnimate = true;

  Vector3 base_scale = transform.localScale;
  transform.localScale = base_scale * 0.95f;

  yield return null;

  TweenScale ts = TweenScale.Begin(this.gameObject, 0.05f, base_scale);
  EventDelegate.Add(ts.onFinished, LambdaCallback.Create(this.gameObject, () =>
  {
    Destroy(ts);
    this.sprite.MakePixelPerfect();
    if (sprite2 != null)
    {
      this.sprite2.MakePixelPerfect();
    }
    if (sprite3 != null)
    {
      this.sprite3.MakePixelPerfect();
    }
    if (sprite4 != null)
    {
      this.sprite4.MakePixelPerfect();
    }
    if (sprite5 != null)
    {
      this.sprite5.MakePixelPerfect();
    }
    if (sprite6 != null)
    {
      this.sprite6.MakePixelPerfect();
    }
    isAnimate = false;
  }));
}

	public void Kill(bool delay = true){
		// The logic tile is marked dead at once, even when hiding is delayed.
		seltaroObject.isAlive = false;
		if(delay){
			StartCoroutine(KillDelay());
		}else{
			gameObject.SetActive(false);
			HideFocus();
		}
	}

	/// <summary>
	/// Waits for any tap animation to end before deactivating and hiding focus.
	/// </summary>
	IEnumerator KillDelay(){
		while(isAnimate == true){
			yield return null;
		}
		gameObject.SetActive(false);
		HideFocus();

  }
  // alpha値を0にして少し待ってから消す。
  IEnumerator KillDelayAlphaZero()
  {
    // The tile turns invisible at once while it waits for the animation.
    alpha = 0.0f;
    //後の牌を推奨するアルゴリズムでこの牌は選ばれないようにする
    seltaroObject.isAlive = false;
    while (isAnimate == true)
    {
      yield return null;
    }

    // Alpha is put back to 1 before deactivation, so a later Respone shows an opaque tile.
    alpha = 1.0f;
    gameObject.SetActive(false);
    HideFocus();
  }

  public void Respone(){
		// Only tweens on this GameObject are removed; the focus TweenAlpha sits on a child and
		// stays.
		UITweener[] tweens = GetComponents<UITweener>();
		foreach (UITweener t in tweens)
		{
			Destroy(t);
		}
		isAnimate = false;

		SetSelect(false);
		seltaroObject.isAlive = true;
		// These sizes are overwritten by the MakePixelPerfect calls below, which set each sprite
		// to its atlas size.
		sprite.transform.localScale = new Vector3(SELTARO_WIDTH, SELTARO_HEIGHT, 1);
		if (sprite2 != null)
		{
			sprite2.transform.localScale = new Vector3(SELTARO_WIDTH2, SELTARO_HEIGHT2, 1);
		}
		if (sprite3 != null)
		{
			sprite3.transform.localScale = new Vector3(SELTARO_WIDTH2, SELTARO_HEIGHT2, 1);
		}
		if (sprite4 != null)
		{
			sprite4.transform.localScale = new Vector3(SELTARO_WIDTH2, SELTARO_HEIGHT2, 1);
		}
		if (sprite5 != null)
		{
			sprite5.transform.localScale = new Vector3(SELTARO_WIDTH2, SELTARO_HEIGHT2, 1);
		}
		sprite6.transform.localScale = new Vector3(SELTARO_WIDTH, SELTARO_HEIGHT, 1);
		transform.localScale = new Vector3(1, 1, 1);
		// Moves the tile only if offset was non-zero, because the setter ignores an unchanged
		// value.
		offset = Vector3.zero;
    sprite.MakePixelPerfect();
    if (sprite2 != null)
    {
      sprite2.MakePixelPerfect();
    }
    if (sprite3 != null)
    {
      sprite3.MakePixelPerfect();
    }
    if (sprite4 != null)
    {
      sprite4.MakePixelPerfect();
    }
    if (sprite5 != null)
    {
      sprite5.MakePixelPerfect();
    }
    if (sprite6 != null)
    {
      sprite6.MakePixelPerfect();
    }

		HideFocus();
    // NGUIのWidget ScalingをOptimizeにしているとリスポーンすると
    // Spriteが短形になってしまうので常に有効にする

    gameObject.SetActive(true);
  }

  public void SetSelect(bool flg){
		// On deselect the focus falls back to the hint color when the tile is hinted, otherwise it
		// hides.
		if(flg){//選択されていたらtrue
			m_focus_color = SELECT_COLOR;
			ShowFocus();
		}else{
			if(isHint){
				m_focus_color = HINT_COLOR;
				ShowFocus();
			}else{
				m_focus_color = NORMAL_COLOR;
				HideFocus();
			}
		}
	}

	/// <summary>
	/// ローカルのデータベースの初期化をする
	/// </summary>
	static void LocalDatabaseInitialize() {
		// The table maps Manzu 1-9 to 1-9, Pinzu to 10-18, Souzu to 19-27, Kaze 1-4 to 28-31,
		// Sangenpai 1-3 to 32-34, Hanafuda 1-4 to 35-38 and Undefined 1-4 to 39-42.
		if (isFirstCreate == true) {
			isFirstCreate = false;

			if (spriteNameDictionary == null) {//テーブルが無かったら作る
				spriteNameDictionary = new Dictionary<SeltaroType, int>();
				int base_id = 0;
				//萬子
				for (ushort i = 1; i <= 9; ++i) {
					spriteNameDictionary.Add(new SeltaroType (SeltaroTypeCategory.Manzu, i), (int)(i));
					spriteNameDictionary.Add(new SeltaroType(SeltaroTypeCategory.Pinzu, i), (i + 9));
					spriteNameDictionary.Add(new SeltaroType(SeltaroTypeCategory.Souzu, i), (i + 18));
				}
				// Taking base_id from Count makes each group continue the numbering; after the
				// suit loop it is 27.
				base_id = spriteNameDictionary.Count;
				for (ushort i = 1; i <= 4; ++i) {
					spriteNameDictionary.Add(new SeltaroType (SeltaroTypeCategory.Kaze, i), i + base_id);
				}
				base_id = spriteNameDictionary.Count;
				for (ushort i = 1; i <= 3; ++i) {
					spriteNameDictionary.Add(new SeltaroType (SeltaroTypeCategory.Sangenpai, i), i + base_id);
				}
				base_id = spriteNameDictionary.Count;
				for (ushort i = 1; i <= 4; ++i) {
					spriteNameDictionary.Add(new SeltaroType (SeltaroTypeCategory.Hanafuda, i), i + base_id);
				}
				base_id = spriteNameDictionary.Count;
				for (ushort i = 1; i <= 4; ++i) {
					spriteNameDictionary.Add(new SeltaroType (SeltaroTypeCategory.Undefined, i), i + base_id);
				}
			}

			// The "as" cast leaves animationData null if the asset is missing or has another type.
			animationData = Resources.Load("Prefabs/Shanghai/SeltaroDisplayObjectCurveData") as SeltaroDisplayObjectCurveData;
		}
	}

	/// <summary>
	/// Builds a full tile. Shadows sit at depth - 1, the face at depth and focus at depth + 1, and
	/// MatViewMake steps depth by 3 so neighbouring tiles' layers never interleave.
	/// </summary>
	public static SeltaroDisplayObject Create(
		ShanghaiLib.SeltaroObject seltaro,
		GameObject panel,
		UIAtlas atlas,
		int depth,
		bool SpeedSH = false
	)
	{
		GameObject newSeltaroObject = NGUITools.AddChild(panel);
		// For depth 5 the root is named "autoNewSeltaroObject005".
		newSeltaroObject.gameObject.name = System.String.Format("autoNewSeltaroObject{0:000}", depth);
		newSeltaroObject.transform.localScale = new Vector3(1, 1, 1);

		LocalDatabaseInitialize();

		String spriteName = GetSpriteName(seltaro.displayType, false);

		UISprite sprite = NGUITools.AddSprite(newSeltaroObject, atlas, spriteName);

		sprite.MarkAsChanged();
		sprite.MakePixelPerfect();
		sprite.gameObject.name = System.String.Format("seltaro{0:000}({1}:{2})", depth, seltaro.type.Category, seltaro.type.Value);
		sprite.depth = depth;
		// タップ可能Areaのため
		NGUITools.AddWidgetCollider(newSeltaroObject);

		UISprite sprite2 = NGUITools.AddSprite(newSeltaroObject, atlas, "pai_shadow_a");
		sprite2.MarkAsChanged();
		sprite2.MakePixelPerfect();
		sprite2.transform.localPosition = new Vector3(SELTARO_SHADOW_OFSET_X + SHADOW_A_POS.x, -SELTARO_SHADOW_OFSET_Y + SHADOW_A_POS.y, sprite.transform.localPosition.z);
		sprite2.gameObject.name = System.String.Format("haishadowA{0:000}({1}:{2})", depth - 1, seltaro.type.Category, seltaro.type.Value);
		sprite2.depth = depth - 1;

		UISprite sprite3 = NGUITools.AddSprite(newSeltaroObject, atlas, "pai_shadow_b");
		sprite3.MarkAsChanged();
		sprite3.MakePixelPerfect();
		sprite3.transform.localPosition = new Vector3(SELTARO_SHADOW_OFSET_X + SHADOW_B_POS.x, -SELTARO_SHADOW_OFSET_Y + SHADOW_B_POS.y, sprite.transform.localPosition.z);
		sprite3.gameObject.name = System.String.Format("haishadowB{0:000}({1}:{2})", depth - 1, seltaro.type.Category, seltaro.type.Value);
		sprite3.depth = depth - 1;

		UISprite sprite4 = NGUITools.AddSprite(newSeltaroObject, atlas, "pai_shadow_c");
		sprite4.MarkAsChanged();
		sprite4.MakePixelPerfect();
		sprite4.transform.localPosition = new Vector3(SELTARO_SHADOW_OFSET_X + SHADOW_C_POS.x, -SELTARO_SHADOW_OFSET_Y + SHADOW_C_POS.y, sprite.transform.localPosition.z);
		sprite4.gameObject.name = System.String.Format("haishadowC{0:000}({1}:{2})", depth - 1, seltaro.type.Category, seltaro.type.Value);
		sprite4.depth = depth - 1;

		UISprite sprite5 = NGUITools.AddSprite(newSeltaroObject, atlas, "pai_shadow_d");
		sprite5.MarkAsChanged();
		sprite5.MakePixelPerfect();
		sprite5.transform.localPosition = new Vector3(SELTARO_SHADOW_OFSET_X + SHADOW_D_POS.x, -SELTARO_SHADOW_OFSET_Y + SHADOW_D_POS.y, sprite.transform.localPosition.z);
		sprite5.gameObject.name = System.String.Format("haishadowD{0:000}({1}:{2})", depth - 1, seltaro.type.Category, seltaro.type.Value);
		sprite5.depth = depth - 1;

		UISprite sprite6 = NGUITools.AddSprite(newSeltaroObject, atlas, "pai_select");
		sprite6.MarkAsChanged();
		sprite6.MakePixelPerfect();
		sprite6.transform.localPosition = Vector3.zero;
		sprite6.gameObject.name = sprite.gameObject.name + "focus";
		sprite6.depth = depth + 1;
		// The focus pulse ping-pongs alpha from 0.65 to 1 over 0.9 s along the given curve.
		var sprite6TA = sprite6.gameObject.AddComponent<TweenAlpha>();
		sprite6TA.ignoreTimeScale = false;
		sprite6TA.from = 0.65f;
		sprite6TA.to = 1f;
		sprite6TA.duration = 0.9f;
		sprite6TA.animationCurve = AnimationCurveTool.GetCurve("0,0,0,0,0,1.206994,1.206994,0,0.6723228,0.8523093,0,0,0,1,1");
		sprite6TA.style = UITweener.Style.PingPong;

		SeltaroDisplayObject seltaroObj = newSeltaroObject.AddComponent<SeltaroDisplayObject>();
		if (seltaroObj.shadowScript == null) {
			seltaroObj.shadowScript = newSeltaroObject.AddComponent<SeltaroShadowObject>();
		}
		// Every shadow starts visible; CheckShadowFlag recomputes shadowScript later.
		for (int no = 0; no < 4; no++) {
			seltaroObj.shadowScript.shadowFlags[no] = true;
		}
		seltaroObj.seltaroObject = seltaro;
		seltaroObj.sprite = sprite;
		seltaroObj.sprite2 = sprite2;
		seltaroObj.sprite3 = sprite3;
		seltaroObj.sprite4 = sprite4;
		seltaroObj.sprite5 = sprite5;
		seltaroObj.sprite6 = sprite6;
		seltaroObj.sprite6TA = sprite6TA;

		// With no tile under linkDown[0] the shadow sprites are dropped. notShadow is static, so
		// this value lasts only until the next Create.
		if(seltaro.linkDown[0] == null){
			notShadow = true;
		}else{
			notShadow = false;
		}

		SetPosition(seltaroObj);
			

		if(notShadow == true){
			seltaroObj.sprite2 = null;
			// Destroy removes the UISprite component, not its GameObject.
			Destroy(sprite2);
			seltaroObj.sprite3 = null;
			Destroy(sprite3);
			seltaroObj.sprite4 = null;
			Destroy(sprite4);
			seltaroObj.sprite5 = null;
			Destroy(sprite5);
		}
		seltaroObj.gameObject.layer = panel.layer;

		seltaroObj.seltaroObjectParm = new SeltaroObjectParm();
		seltaroObj.seltaroObjectParm.ID = seltaro.id;
		seltaroObj.seltaroObjectParm.pairID = seltaro.pairID;
		seltaroObj.seltaroObjectParm.shadowScript = seltaroObj.shadowScript;
		seltaroObj.seltaroObjectParm.item = seltaro.item;
		seltaroObj.seltaroObjectParm.type = seltaro.type.Category.ToString();
		seltaroObj.seltaroObjectParm.value = seltaro.type.Value;
		// Reapplies the face alpha to all sprites so each shadow follows its flag.
		seltaroObj.alpha = seltaroObj.sprite.alpha;
		if (SpeedSH)
		{
      //　速攻牌・クエスチョン牌対応時のつなぎコード(新高速化処理作成までこのコードを使用予定)
      // 裏面を表示する
      seltaroObj.isBack = seltaro.isFuse;
      // This path uses isQuestion instead of isFuse. Question tiles also get a
      // SeltaroQuestionDisplay holding the face and an extra face-down sprite.
      seltaroObj.isQuestion = seltaro.isFuse;
      if (seltaroObj.isQuestion)
      {
        var questionDisplay = seltaroObj.gameObject.AddComponent<SeltaroQuestionDisplay>();

        var sprite7 = NGUITools.AddSprite(seltaroObj.gameObject, atlas, FUSE_SPRITE_NAME);
        sprite7.MarkAsChanged();
        sprite7.MakePixelPerfect();

        questionDisplay.SetSpriteObjects(sprite.gameObject, sprite7.gameObject);
      }
      //　装飾牌へ処理を移譲
      SpecialhaiDisplay(seltaroObj, seltaro.item);
      // A newly added TweenAlpha is enabled, so HideFocus here hides the focus sprite and stops
      // the pulse.
      seltaroObj.HideFocus();
    }
		else{
		  // HideFocus runs first so isFuse's focus_flag reads false. If seltaro.isFuse is false
		  // the setter sees no change and the face keeps the display-type sprite.
		  seltaroObj.HideFocus();
        // 起動時に一旦配置完了した後に配置演出開始される時に
        // この処理が呼ばれる可能性が有るので
        // 裏面牌が表示されない件の対応で
        // ここも isFuse から isBack に切り替える
        seltaroObj.isBack = seltaro.isFuse;
        seltaroObj.isFuse = seltaro.isFuse;
			}
		return seltaroObj;
	}

	/// <summary>
	/// 牌の下をチェックして影の表示フラグを決定する
	/// </summary>
	public void CheckShadowFlag(){
		if (seltaroObject == null) {
			return;
		}

		shadowScript.setTop = false;
		shadowScript.setRightA = false;
		shadowScript.setRightB = false;

		//牌の上と重なっている場合（重なっている牌のlinkTopを見る）
		if((seltaroObject.linkTop[0] != null && seltaroObject.linkTop[0].isAlive == true) 
		|| (seltaroObject.linkTop[1] != null && seltaroObject.linkTop[1].isAlive == true)){
			// The first test short-circuits; when it fails, the outer test has already proved
			// linkTop[0] non-null and alive, so reading its x is safe.
			if((seltaroObject.linkTop[1] != null && seltaroObject.linkTop[1].isAlive == true) //2枚重なっている場合
			|| (seltaroObject.linkTop[0].x >= seltaroObject.x)){	//けさずに重なっている場合
				shadowScript.setTop = true;
			}
		}
		//牌の左と重なっている場合（重なっている牌のlinkRightを見る）
		if(seltaroObject.linkRight[0] != null && seltaroObject.linkRight[0].isAlive == true){	//まず左隣に牌があるか
			SeltaroObject right_seltaro = seltaroObject.linkRight[0];

			// Example: a right neighbour at y - 4 with x at or past this tile sets setTop. One at
			// a greater x with y between y - 3 and y - 1 sets setRightA. One at the same y sets
			// setRightB.
			if(right_seltaro.x >= seltaroObject.x && right_seltaro.y == (seltaroObject.y - 4)){	//上にある
				shadowScript.setTop = true;

			}else if(right_seltaro.x > seltaroObject.x	//x座標が自牌より右にある
			&& right_seltaro.y >= (seltaroObject.y - 3)	
			&& right_seltaro.y < seltaroObject.y){	//up方向に4つ以上
				shadowScript.setRightA = true;

			}else if(right_seltaro.y == seltaroObject.y){	//yが一緒
				shadowScript.setRightB = true;
			}
		}
		//市が2つ左に対してリンクしている場合
		if(seltaroObject.linkRight[0] != null && seltaroObject.linkRight[0].isAlive == true
		&& seltaroObject.linkRight[1] != null && seltaroObject.linkRight[1].isAlive == true){
			// Two live right links set setRightB whatever their positions.
			shadowScript.setRightB = true;
		}

		alpha = sprite.alpha;
	}

	/// <summary>
	/// Does nothing for item &lt;= 0. Otherwise chk = (item - 1) % 2 picks chara or cristal and kei
	/// = (item - 1) / 4 picks 01-03: item 1 gives chara_01, 2 cristal_01, 5 chara_02, 6 cristal_02.
	/// For item 13 and above, kei &gt;= 3 and the name is left unchanged.
	/// </summary>
	static void SpecialhaiDisplay(SeltaroDisplayObject hdo, int item){
		//サマー麻雀関係の牌を変更するターン
		if(item > 0){
			//キャラだったら0を
			//結晶だったら1を返す
			int chk = (item - 1) % 2;
			//1:金
			//2:銀
			//3:銅
			int kei = (item - 1) / 4;
			if(chk == 0){
				if(kei == 0){
					hdo.sprite.spriteName = "pai_chara_01";
				}else if(kei == 1){
					hdo.sprite.spriteName = "pai_chara_02";
				}else if(kei == 2){
					hdo.sprite.spriteName = "pai_chara_03";
				}

			}else{
				if(kei == 0){
					hdo.sprite.spriteName = "pai_cristal_01";
				}else if(kei == 1){
					hdo.sprite.spriteName = "pai_cristal_02";
				}else if(kei == 2){
					hdo.sprite.spriteName = "pai_cristal_03";
				}
			}
		}
	}

	/// <summary>
	/// 牌の種類定義
	/// </summary>
	static Dictionary<SeltaroType, int> spriteNameDictionary = null;

	/// <summary>
	/// 牌の種類から画像データを取得する
	/// </summary>
	/// <param name="type">牌の種類（カテゴリと値）</param>
	/// <param name="is_mono">暗牌用かどうか</param>
	/// <returns>牌のGraphic画像名</returns>
	static string GetSpriteName(SeltaroType type, bool is_mono) {
		// The indexer throws if the type is not in the table. Example: Pinzu 1 maps to 10 and
		// formats as "pai_c_010".
		int sprite_index = spriteNameDictionary[type];
    String spriteName = System.String.Format("{0}{1:D3}", "pai_c_", sprite_index);
		return spriteName;
	}

	public static void SetPosition(SeltaroDisplayObject hdo){
		Vector3 pos;
		pos = new Vector3();

		SeltaroObject seltaro = hdo.seltaroObject;

		// Each step in x moves 74/4 px and each step in y 96/4 px; each layer of z moves 15 px
		// left and 16 px up. For x = 4, y = 4, z = 1 this gives (102, -134).
		pos.x = seltaro.x * 74 / 4 - seltaro.z * 15 + 43;
		pos.y = -seltaro.y * 96 / 4 + seltaro.z * 16 - 54;
		pos.z = 0;

		// The offset is added after the board mapping, so changing offset moves the tile without
		// touching seltaroObject coordinates.
		pos = pos + hdo.offset;	//表示オフセット調整

		hdo.gameObject.transform.localPosition = new Vector3(pos.x, pos.y, 0);
	}

  /// <summary>
  /// Shared across instances; MatViewMake resets it and each Create overwrites it.
  /// </summary>
  static bool notShadow = true;

  static SeltaroDisplayObjectCurveData animationData = null;

  /// <summary>
  /// 配置演出用のHaiDisplayObject配列を作成
  /// </summary>
  public static SeltaroDisplayObject[] MatViewMake(GameObject root, SeltaroObject[] hailist, UIAtlas atlas, bool SpeedSH = false)
  {
    int depth = 2;
    List<SeltaroDisplayObject> hdoList = new List<SeltaroDisplayObject>();
    notShadow = true;

    foreach (SeltaroObject seltaro in hailist)
    {
      SeltaroDisplayObject hdo = Create(seltaro, root, atlas, depth, SpeedSH);
      hdoList.Add(hdo);
      depth += 3;
    }
    return hdoList.ToArray();
  }

  public void SelectScalAnimation(GameObject panel, bool scale = true)
  {
    // Makes a copy of the face sprite under the panel, 10 units nearer in z, so the effect can
    // play on its own.
    GameObject newObject = NGUITools.AddChild(panel);
    newObject.gameObject.name = System.String.Format("effSeltaro{0:000}", sprite.depth);
    GameObject effect1 = NGUITools.AddChild(newObject, sprite.gameObject);
    effect1.transform.localScale = sprite.transform.localScale;

    newObject.transform.localPosition = new Vector3(
      transform.localPosition.x,
      transform.localPosition.y,
      transform.localPosition.z - 10
    );

    Vector3 eS = new Vector3(2, 2, 1);
    // When scaling, the copy grows to 2x and fades out in 0.3 s; otherwise it only fades, over 0.6
    // s.
    if (scale)
      TweenScale.Begin(newObject, 0.3f, eS);

    float range = 0.6f;
    if (scale)
    {
      range = 0.3f;
    }

    TweenAlpha ta = TweenAlpha.Begin(newObject, range, 0f);
    EventDelegate.Add(ta.onFinished, LambdaCallback.Create(this.gameObject, () =>
    {
      if (scale)
        Destroy(ta);
      // The copy and its holder are destroyed when the fade ends.
      Destroy(effect1);
      Destroy(newObject);
    }));
  }

  /// <summary>
  /// Shows the face whatever the logic tile's state.
  /// </summary>
  public void OnFree()
  {
    isBack = false;
    isFuse = false;
  }

  public void OnReset()
  {
    // Brings face-down state back in line with the logic tile.
    isFuse = isBack = seltaroObject.isFuse;
  }

  /// <summary>
  /// クエスチョン牌設定中
  /// </summary>
  public void OnQuestionReset()
  {
    //クエスチョン牌として表示
    isQuestion = isBack = seltaroObject.isFuse;
  }

  /// <summary>
  /// 通常牌へ切り替え中
  /// </summary>
  public void OnQuestionFree()
  {
    //通常牌として表示
    isBack = false;
    isQuestion = false;
  }

  public void SortGameObjectInHierarchy()
  {
    // Moves the face sprite last among its siblings in the hierarchy.
    this.sprite.transform.SetAsLastSibling();
  }

  public void ConvertSimpleObject()
  {
    // GetComponentsInChildren skips inactive objects by default, which is why the focus sprite,
    // often inactive, is destroyed explicitly below.
    Transform[] trans = GetComponentsInChildren<Transform>();
    Transform self = transform;
    foreach (Transform t in trans)
    {
      if (self == t) continue;
      if (this.sprite.gameObject == t.gameObject) continue;

      Destroy(t.gameObject);
    }
    Destroy(shadowScript);
    Destroy(sprite6.gameObject);
    // Only the root and the face sprite remain after this; this component is removed too, so no
    // tile logic runs on the object afterwards.
    Destroy(this);
  }

  public void ChangeColor(Color color)
  {
    // Alpha is set first because m_color takes its alpha from sprite.alpha.
    alpha = color.a;
    m_color = color;
  }

  public void ShowFocus()
  {
    // Already visible: returns without restarting the pulse.
    if (sprite6TA.enabled)
      return;
    sprite6.gameObject.SetActive(true);
    // The pulse restarts from its lowest alpha.
    sprite6.alpha = sprite6TA.from;
    sprite6TA.tweenFactor = 0f;
    sprite6TA.PlayForward();
  }

  public void HideFocus()
  {
    // Already hidden: nothing to do.
    if (sprite6TA.enabled == false)
      return;
    sprite6.gameObject.SetActive(false);
    sprite6TA.enabled = false;
  }

  void OnEnable()
  {
    // A pulse that was running when the object was disabled starts again when it is enabled.
    if (sprite6TA != null && sprite6TA.enabled)
    {
      sprite6TA.enabled = false;
      sprite6TA.PlayForward();
    }
  }

  /// <summary>
  /// 自動再生かどうか
  /// </summary>
  public void SetAutoplay(bool autoPlay)
  {
    // The true argument includes inactive children, so every tap target is switched off during
    // autoplay and back on afterwards.
    var colliders = GetComponentsInChildren<Collider>(true);
    if (colliders != null && colliders.Length > 0)
    {
      foreach (var it in colliders)
        it.enabled = !autoPlay;
    }

    var collider = GetComponent<Collider>();
    if (collider)
      collider.enabled = !autoPlay;
  }
  /// <summary>
  /// 牌の非表示 (デバッグ用)
  /// </summary>
  public void Debug_SetVisible(bool visible)
  {
  }
}
