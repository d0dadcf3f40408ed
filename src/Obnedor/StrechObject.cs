/*
 * Records this object's local Y position and Y scale, plus the clip region Y and height of a
 * clipped UIPanel, the first time it is asked. StrechPosScale then blends each value linearly from
 * its start toward start plus the matching addHeight…AtIPHONE5 offset. The blend amount comes from
 * where the given aspect ratio lies between AutoStrecher's 1.5 and 1.775 constants.
 */
using UnityEngine;
using Obnedor;

namespace Obnedor 
{
	//----------------------------------------------------------------------
	// 各オブジェクト制御クラスは、このクラスを継承して作成してください
	public class StrechObject : MonoBehaviour 
	{
		// IPHONE5用のPosYの増減値
		public float addHeightPosAtIPHONE5 = 0;
		// IPHONE5用のScaleの増減値
		public float addHeightScaleAtIPHONE5 = 0;
		// IPHONE5用のPanelのサイズの増減値
		public float addHeightPanelSizeAtIPHONE5 = 0;


		// アスペクト比によって変わる高さ
		float heightPos = 0;
		float heightScale = 0;
		float heightPanelSize = 0;
		// Localな高さを記録するフラグ
		bool isInit = false;
		// 初期状態のY軸
		float initHeightPos = 0;
		float initHeightScale = 0;
		float initHeightPanelRangeY = 0;
		float initHeightPanelRangeW = 0;
		// NGUI用
		UIPanel panel = null;
	


		#region MonoBehaviour implementation
		// Use this for initialization
		void Awake ()
		{
			GetInitParameter ();
		}
		
		void Start ()
		{


		}
		void Update ()
		{
		
		}
		#endregion
	

		/// <summary>
		/// Runs once, guarded by isInit. StrechPosScale also calls it because AutoStrecher's Awake
		/// may reach this object before this object's own Awake has run.
		/// </summary>
		void GetInitParameter(){
			if (!isInit) {
			
				initHeightPos = gameObject.transform.localPosition.y;
				heightPos = initHeightPos + addHeightPosAtIPHONE5;

				initHeightScale = gameObject.transform.localScale.y;
				heightScale = initHeightScale + addHeightScaleAtIPHONE5;

				// パネルがあれば取得
				panel = gameObject.GetComponent<UIPanel>();
				if(panel != null){
					// Panels without clipping are dropped, so StrechPosScale leaves their clip
					// region alone.
					if(panel.clipping == UIDrawCall.Clipping.None){
						panel = null;
					}
					else{
						initHeightPanelRangeY = panel.baseClipRegion.y;
						initHeightPanelRangeW = panel.baseClipRegion.w;
						heightPanelSize = initHeightPanelRangeW + addHeightPanelSizeAtIPHONE5;
					}
				}

				isInit = true;
			}
		}


		/// [改造] iPhone5に合わせて、拡縮、上下左右移動
		public void StrechPosScale(float aspect){
			// まだ初期値がなければ読み込んで置く
			GetInitParameter ();

			Vector3 tmp = new Vector3 ();

			// ３：２なら０、１６：９なら１になる
			float rate = ((aspect - AutoStrecher.AspectRate_W2H3) / (AutoStrecher.AspectRate_W9H16 - AutoStrecher.AspectRate_W2H3));

			// Example: aspect 1.6375 gives rate 0.5, so an object at y=100 with
			// addHeightPosAtIPHONE5 of 20 moves to 110. The rate is not clamped, so ratios above
			// 1.775 overshoot the offset.
			tmp = gameObject.transform.localPosition;
			// 変更後の座標.
			float nowPos = (((heightPos - initHeightPos) * rate) + initHeightPos);
			// 変更した高さを反映する
			gameObject.transform.localPosition = new Vector3 (tmp.x, nowPos, tmp.z);
			
			
			tmp = gameObject.transform.localScale;
			// ３：２なら０、１６：９なら１になる
			rate = ((aspect - AutoStrecher.AspectRate_W2H3) / (AutoStrecher.AspectRate_W9H16 - AutoStrecher.AspectRate_W2H3));
			nowPos = (((heightScale - initHeightScale) * rate) + initHeightScale);
			// 変更した高さを反映する
			gameObject.transform.localScale = new Vector3 (tmp.x, nowPos, tmp.z);


			if(panel != null){
				float changeHeight =  (heightPanelSize - initHeightPanelRangeW) * rate;

				// The clip height (w) grows by changeHeight while y drops by half of it; e.g.
				// changeHeight 40 adds 40 to w and lowers y by 20.
				panel.baseClipRegion = new Vector4 (panel.baseClipRegion.x, initHeightPanelRangeY - changeHeight/2, panel.baseClipRegion.z, initHeightPanelRangeW + changeHeight);
			}
		}
		
	}
}
