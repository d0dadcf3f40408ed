/*
 * Animates a background sky. The camera turns a little every frame, and OnUpdate, driven by a
 * CountUpTimer2, runs lights and cloud materials through a 60-second loop of the timer's count. It
 * also cycles background planes on this component's own deltaTime count. Initialize must run
 * first; until it sets isInitialize, OnUpdate returns at once. _current picks the shown material,
 * plane and effect by modulo, and each view cross-fades into the next. Initialize changes the
 * global ambient light, which OnDisable later resets.
 */
using UnityEngine;

public class CameraAnimation : MonoBehaviour
{

	#region Constant
	/// <summary>
	/// Timer counts are taken modulo this and divided by it, giving a position from 0 to 1 in the
	/// cycle.
	/// </summary>
	private const float	timeLength	= 60;
	private const float LapLength	= 360;
	/// <summary>
	/// Degrees per second; at -0.25 a full 360-degree lap takes 1440 seconds.
	/// </summary>
	private const float RotScale	= -0.25f;

	private readonly Vector3 DefaultRotaion = new Vector3(0, 180, 0);

	private readonly Vector3 ClearPos		= new Vector3(0.0f, 13.69f, -48.6f);
	private readonly Vector3 WhitePos		= new Vector3(0.0f, 13.69f, -48.5f);

	private readonly Color	 ClearColor		= new Color(0.6f, 0.6f, 0.6f, 0);
	private readonly Color   WhiteColor		= new Color(0.6f, 0.6f, 0.6f, 1);

	private readonly float[] PlaneViewTime  = {15, 15, 15, 15};
	private readonly float[] PlaneFadeTime 	= {5.0f, 5, 5, 5};

	/// <summary>
	/// Indexes into BgTexture per view; only 0 and 1 occur, so only the first two textures are ever
	/// shown.
	/// </summary>
	private readonly int[]	FadePatern		= {0, 1, 1, 0};

	private readonly float[] TextureOffset	= {0, 0.5f, 0, 0.5f};
	#endregion
	
	[SerializeField]
	private GameObject moveCamera 		= null;

	[SerializeField]
	private Material[] ControlMaterial 	= null;

	[SerializeField]
	private Light ControlLight			= null;

	[SerializeField]
	private Light ControlLightOmni		= null;

	[SerializeField]
	private Gradient gradient			= null;

	[SerializeField]
	private Texture[]	BgTexture		= null;

	[SerializeField]
	private GameObject[] PlaneObj       = null;

	[SerializeField]
	private GameObject[] Effect 		= null;

	[SerializeField]
	private Material[] butter_mat		= null;

	[SerializeField]
	private Material[] light_mat 		= null;

	[SerializeField]
	private Gradient LightGradient 		= null;


	private int _current				= 0;
	private int current
	{
		get {return _current;}
		set {_current = value;}
	}

	[SerializeField]
	private float startTimeOffset = 5;

	/// <summary>
	/// All share one counter but wrap by their own array lengths; effects run one step ahead, so at
	/// _current 0 the shown effect is Effect[1].
	/// </summary>
	private int currentViewTime		{ get { return _current % PlaneViewTime.Length; } }
	private int currentMaterial 	{ get { return _current % ControlMaterial.Length; } }
	private	int currentEffect		{ get { return (_current + 1) % Effect.Length; } }

	private int nextViewTime		{ get { return (_current + 1) % PlaneViewTime.Length; } }
	private int nextMaterial		{ get { return (_current + 1) % ControlMaterial.Length; } }
	private int nextEffect			{ get { return (_current + 2) % Effect.Length; } }

	private float timeCount			= 0.0f;
	private float timeSave 			= 0.0f;
	private bool  isInitialize		= false;


	void Update()//カメラの更新
	{
			// The remainder of a negative product stays between -360 and 0, so the yaw runs down
			// from 180 and wraps each lap.
			Vector3 rotate = DefaultRotaion + new Vector3(0, ((Time.time * RotScale) % LapLength), 0);
			moveCamera.transform.localRotation = Quaternion.Euler(rotate);
	}

	public void OnUpdate(CountUpTimer2 timer)
	{
		if(!isInitialize)
		{
			return ;
		}
		float viewMax					= PlaneViewTime[currentViewTime];
		float nTimeCount 				= timer.timeCount % timeLength / timeLength;

		ControlLight.color = gradient.Evaluate(nTimeCount);
		timeCount += Time.deltaTime;
		//平面を切り替え
		if(viewMax < timeCount)
		{
			ControlMaterial[currentMaterial].color = ClearColor;
			PlaneObj[currentMaterial].transform.localPosition = ClearPos;
			PlaneObj[nextMaterial].transform.localPosition = WhitePos;
			Effect[currentEffect].SetActive(false);
			Debug.Log("false = " + Effect[currentEffect].gameObject.name);
			Effect[nextEffect].SetActive(true);
			Debug.Log("true = " + Effect[nextEffect].gameObject.name);
			timeCount -= viewMax;
			current++;
			return;
		}
		//切り替え瞬間に消えているか見えているかを切り替え
		else
		{
			float fadeStart = viewMax - PlaneFadeTime[currentViewTime];
			if(fadeStart < timeCount)
			{
				// With a 15-second view and a 5-second fade, fadeStart is 10; at timeCount 12.5,
				// fadeTime is 2.5 / 5 = 0.5, halfway to clear.
				float fadeAll = viewMax - fadeStart;
				float  alpha = timeCount - fadeStart;
				float fadeTime = alpha / fadeAll;
				ControlMaterial[currentMaterial].color = Color.Lerp(WhiteColor, ClearColor,  fadeTime);
				// The next material is prepared once per fade, because after it is set white it no
				// longer equals ClearColor.
				if(ControlMaterial[nextMaterial].color == ClearColor)
				                                          {
					ControlMaterial[nextMaterial].color = WhiteColor;
					int fadeNume = FadePatern[nextViewTime];
					ControlMaterial[nextMaterial].mainTexture = BgTexture[fadeNume];
					ControlMaterial[nextMaterial].mainTextureOffset = new Vector2(0, TextureOffset[nextViewTime]);
				}
			}
		}

		//ライティング
		float rate = Mathf.InverseLerp(0.556f, 0.732f, nTimeCount);
		if(rate > 0 && rate < 1)
		{
			ControlLight.enabled = false;
			ControlLightOmni.enabled = true;
			ControlLightOmni.color = LightGradient.Evaluate(rate);
		}
		else
		{
			ControlLight.enabled = true;
			ControlLightOmni.enabled = false;
		}

		//雲明滅
		rate = Mathf.InverseLerp(0.10f, 0.12f, nTimeCount);
		if(rate > 0 && rate < 1)
		{
			for(int i = 0; i < butter_mat.Length; i++) butter_mat[i].color = Color.Lerp(ClearColor, WhiteColor, rate);
		}
		rate = Mathf.InverseLerp(0.32f, 0.34f, nTimeCount);
		if(rate > 0 && rate < 1)
		{
			for(int i = 0; i < butter_mat.Length; i++) butter_mat[i].color = Color.Lerp(WhiteColor, ClearColor, rate);
		}

		// Each 60 seconds of timer count moves the x offset of the first two materials by -0.06,
		// while y keeps its per-view value.
		ControlMaterial[0].mainTextureOffset = new Vector2(-(timer.timeCount/ timeLength * 0.06f), ControlMaterial[0].mainTextureOffset.y);
		ControlMaterial[1].mainTextureOffset = new Vector2(-(timer.timeCount/ timeLength * 0.06f), ControlMaterial[1].mainTextureOffset.y);
	}

	//演出開始時に呼ばれる事を想定しているが、update中は危険なので、各々で注意する事
	//特にカメラ機能
	public void Initialize(CountUpTimer2 timer)
	{
		Debug.Log("CameraAnimationInitialized");
		butter_mat[0].color = new Color(1, 1, 1, 0);
		butter_mat[1].color = new Color(1, 1, 1, 0);
		light_mat[0].color  = new Color(1, 1, 1, 0);

		RenderSettings.ambientLight = new Color(0.412f, 0.32f, 0.32f);

		current     = 0;
		// This local shadows the field, which is only written at the end from the reduced value.
		float timeCount = timer != null ? timer.timeCount : 0;
		float rotCount     = timeCount % timeLength;
		//平面の切り替え
		Vector3 rotate = DefaultRotaion + new Vector3(0, (timeCount / LapLength), 0);
		// For example, a timer count of 37 plus the offset of 5 gives 42; the loop subtracts 15
		// twice, leaving 12 with _current at 2.
		timeCount += startTimeOffset;
		// Steps past every full view already elapsed, the start offset included, so the time
		// left never exceeds the current view length.
		while(timeCount > PlaneViewTime[currentViewTime])
		{
			timeCount -= PlaneViewTime[currentViewTime];
			current++;
		}
		//平面のテクスチャをいじる
		ControlMaterial[currentMaterial].color     = WhiteColor;

		ControlLight.color = gradient.Evaluate(rotCount / timeLength);

		moveCamera.transform.localRotation = Quaternion.Euler(rotate);

		ControlMaterial[currentMaterial].mainTexture = BgTexture[FadePatern[currentViewTime]];
		ControlMaterial[nextMaterial].mainTexture = BgTexture[FadePatern[nextViewTime]];
		ControlMaterial[currentMaterial].mainTextureOffset = new Vector2(0, 0);
		ControlMaterial[nextMaterial].mainTextureOffset = new Vector2(0, 0.5f);
		//平面の位置、色をいじる
		ControlMaterial[currentMaterial].color = WhiteColor;
		ControlMaterial[nextMaterial].color = ClearColor;
		Effect[currentEffect].SetActive(true);
		//各々時計の初期化
		this.timeCount	= timeCount;
		isInitialize 	= true;
	}

	public void SetBgTextures(Texture[] textures)
	{
		if(textures != null && textures.Length >= 2)
		{
			BgTexture[0] = textures[0];
			BgTexture[1] = textures[1];
		}
	}

	void OnDisable()
	{
		// Uses a fixed grey rather than the ambient color that was set before Initialize.
		RenderSettings.ambientLight = new Color(0.33f, 0.33f, 0.33f);
	}	
}
