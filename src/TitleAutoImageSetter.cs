/*
 * Adjusts the title logo and start image at start-up to fit the device's screen size. An exact
 * 1200 by 800 screen gets a fixed 1.2 times scale and fixed offsets. Any other size whose width is
 * neither 960 nor 1136 and whose height is not 640 gets a scale interpolated from how far it lies
 * past 960 by 640 toward 1200 by 800.
 */
using UnityEngine;
using Obnedor;

public class TitleAutoImageSetter : MonoBehaviour {
	[SerializeField]
	private UITexture mTitleBack;

	[SerializeField]
	private UISprite mTitleLogo;

	[SerializeField]
	private UISprite mStartImage;

	[SerializeField]
	private UITexture mUnderBar;

	[SerializeField]
	private UISprite mObnedorLogo;

	[SerializeField]
	private UISprite mCopyRight;

	//動作結果判定用
	private static int DEFAULT_SCREEN_WIDTH1 = 960;
	private static int DEFAULT_SCREEN_WIDTH2 = 1136;
	private static int DEFAULT_SCREEN_HEIGHT = 640;
	private static int DEFAULT_SCREEN_WIDTH3 = 1200;
	private static int DEFAULT_SCREEN_HEIGHT3 = 800;

	//画面比率
	private static float DEFAULT_SCREEN_RATE1 = ((float)DEFAULT_SCREEN_WIDTH1)/((float)DEFAULT_SCREEN_HEIGHT);
	private static float DEFAULT_SCREEN_RATE2 = ((float)DEFAULT_SCREEN_WIDTH2)/((float)DEFAULT_SCREEN_HEIGHT);
	private static float DEFAULT_SCREEN_RATE3 = ((float)DEFAULT_SCREEN_WIDTH3)/((float)DEFAULT_SCREEN_HEIGHT3);

	//最大拡大率
	private static float DEFAULT_MAX_RATE = 0.2f;

	private float screenRate;

	//画面X、画面Y
	private float mScreenW;
	private float mScreenH;

	//ロゴのデフォルト値（画面サイズによって変更可能）
	private Vector3 getScaleLogoDef;
	private Vector3 getPosLogoDef;

	//スタートボタンのデフォルト値（画面サイズによって変更可能）
	private Vector3 getScaleStartDef;

	// Use this for initialization
	void Start () 
	{
		// The default scale and position are read before anything changes, because the
		// interpolated branch scales from them.
		getScaleStartDef = mStartImage.transform.localScale;
		getScaleLogoDef = mTitleLogo.transform.localScale;
		getPosLogoDef = mTitleLogo.transform.localPosition;

		bool isSet = false;

		mScreenW = Screen.width;
		mScreenH = Screen.height;

		//機種によってアスペクト比が変わるので計算
		float screenRate = mScreenW / mScreenH;

		//1334*750は条件外なのでDEFAULTで
		if (screenRate==DEFAULT_SCREEN_RATE1 || screenRate==DEFAULT_SCREEN_RATE2 || screenRate==DEFAULT_SCREEN_RATE3)
		{
	
			// The aspect check uses exact float equality, and only an exact 1200 by 800 screen is
			// adjusted here; another 1.5 screen, such as 1500 by 1000, passes the check but falls
			// through to the interpolation.
			if (mScreenW == DEFAULT_SCREEN_WIDTH3 && mScreenH == DEFAULT_SCREEN_HEIGHT3)
			{
				//現在の値をゲットしてから*1.2する
				Vector3 nowScaleLogo = mTitleLogo.transform.localScale;
				Vector3 nowPosLogo = mTitleLogo.transform.localPosition;
				Vector3 nowScaleStart = mStartImage.transform.localScale;
				Vector3 nowPosStart = mStartImage.transform.localPosition;

				
				mTitleLogo.transform.localScale = new Vector3(nowScaleLogo.x*1.2f , nowScaleLogo.y*1.2f , nowScaleLogo.z);
				mStartImage.transform.localScale = new Vector3(nowScaleStart.x*1.2f , nowScaleStart.y*1.2f , nowScaleStart.z);
				
				mTitleLogo.transform.localPosition = new Vector3(nowPosLogo.x+20 , nowPosLogo.y-40 , nowPosLogo.z);
				mStartImage.transform.localPosition = new Vector3(nowPosStart.x+50 , nowPosStart.y-100 , nowPosStart.z);
				
				isSet = true;
			}
		}


		if (isSet==false && mScreenW != DEFAULT_SCREEN_WIDTH1 && mScreenW != DEFAULT_SCREEN_WIDTH2 && mScreenH != DEFAULT_SCREEN_HEIGHT)
		{
			
			//拡縮を行う対応
			float nowPropW = (mScreenW - DEFAULT_SCREEN_WIDTH1) / ((float)DEFAULT_SCREEN_WIDTH3 - (float)DEFAULT_SCREEN_WIDTH1);
			float nowPropH = (mScreenH - DEFAULT_SCREEN_HEIGHT) / ((float)DEFAULT_SCREEN_HEIGHT3 - (float)DEFAULT_SCREEN_HEIGHT);

			float maxRitoW = 1.0f + nowPropW * DEFAULT_MAX_RATE;
			float maxRitoH = 1.0f + nowPropH * DEFAULT_MAX_RATE;

			float nowRito;
			float nowProp;
			// Both props are 0 at 960 by 640 and 1 at 1200 by 800, and the smaller ratio is used.
			// For 1334 by 750, propW 374/240 is about 1.56 and propH 110/160 is 0.6875, giving
			// ratios of 1.31 and 1.1375, so the scale is 1.1375 and the logo moves 13.75 right and
			// 27.5 lower.
			if(maxRitoW < maxRitoH)
			{
				nowRito = maxRitoW;
				nowProp = nowPropW;
			}
			else
			{
				nowRito = maxRitoH;
				nowProp = nowPropH;
			}

			mTitleLogo.transform.localScale = new Vector3(getScaleLogoDef.x * nowRito , getScaleLogoDef.y * nowRito , getScaleLogoDef.z);
			mStartImage.transform.localScale = new Vector3(getScaleStartDef.x * nowRito , getScaleStartDef.y * nowRito , getScaleStartDef.z);
			
			// Only the logo is repositioned here; the start image keeps its position and is only
			// scaled. A screen smaller than 960 by 640 gives negative props and shrinks both
			// images.
			mTitleLogo.transform.localPosition = new Vector3(getPosLogoDef.x+(20*nowProp) , getPosLogoDef.y-(40*nowProp) , getPosLogoDef.z);
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
}
