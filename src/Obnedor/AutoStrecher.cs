/*
 * Works out the screen's height-to-width ratio once, clamped so it never falls below 1.5, and on
 * Awake hands it to every StrechObject under this object so each can blend its layout between the
 * 1.5 and 1.775 ratios. Static helpers also report whether the ratio reaches 1.775 and how the
 * screen height compares with the matching reference height.
 */
using UnityEngine;

namespace Obnedor{
	public class AutoStrecher : MonoBehaviour
	{


		public const float AspectRate_W2H3 = 1.5f;	//３：２（960*640）
		public const float AspectRate_W9H16 = 1.775f;	// 16:09（1136*640）

		public const int IPHONE4_DISPLAY_WIDTH = 640;
		public const int IPHONE4_DISPLAY_HEIGHT = 960;
		public const int IPHONE5_DISPLAY_WIDTH = 640;
		public const int IPHONE5_DISPLAY_HEIGHT = 1136;

		#region MonoBehaviour implementation
		// Use this for initialization
		void Awake ()
		{
			StrechAllChildren();
		}
	
		void Start ()
		{

		}
		void Update ()
		{
		
		}
		#endregion

		public void StrechAllChildren(){

			StrechObject [] targets = gameObject.transform.GetComponentsInChildren<StrechObject>();

			// Called for its side effect of filling the static aspectRate that the loop below
			// reads.
			GetAspectRate ();

			foreach(StrechObject target in targets)
			{
				target.StrechPosScale (aspectRate);
			}
		}
	
		// 縦横比
		static float aspectRate = 0;


		// 縦横比を返す処理
		public static float GetAspectRate ()
		{
			// The ratio is cached in a static field after the first call, so all instances share
			// it and later resolution changes are not picked up; zero means not yet computed.
			if (aspectRate <= 0.0f)
			{
				aspectRate = ((float)Screen.height / (float)Screen.width);
				
				// ３：２より縦が短くならない
				if (aspectRate < AspectRate_W2H3) aspectRate = AspectRate_W2H3;
			}
			return aspectRate;
		}

		// ５型の横幅
		public static bool isOverIPHONE5 ()
		{
			if (GetAspectRate () >= AspectRate_W9H16) {
				return true;
			}
			return false;
		}

		/// 画面解像度を変更している時に、解像度の変更比率を返す。
		public static float GetEnlargeDisplayRate ()
		{
			if (isOverIPHONE5 ()) {
				// Example: a 1280-pixel-tall screen with a ratio of at least 1.775 gives 1280 /
				// 1136 ≈ 1.127.
				return ((float)Screen.height / IPHONE5_DISPLAY_HEIGHT);
			} else {
				return ((float)Screen.height / IPHONE4_DISPLAY_HEIGHT);
			}
		}

	}
}
