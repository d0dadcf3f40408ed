/*
 * Sets a target transform's local position and/or scale from the screen aspect ratio (width /
 * height). It uses inspector lists of aspect thresholds with values and interpolates between
 * neighbouring entries. Start records the target's current values as defaults and applies the
 * layout once. Update applies it again every frame unless runOnlyOnce is set. Because the
 * component runs in edit mode, OnReposition skips its work outside play mode unless editUpdate is
 * on.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Obnedor
{
	/// <summary>
	/// レイアウトを利用したオブジェクトのスケール、座標変換
	/// </summary>
	[ExecuteInEditMode]
	public class LayoutController : MonoBehaviour 
	{
		[SerializeField] private Transform target = null;
		[SerializeField] private bool enablePosition = true;
		[SerializeField] private bool enableScale = false;
		[SerializeField] private bool runOnlyOnce = false;
		public bool editUpdate = false;
		
		[System.Serializable]
		public class LayoutData
		{
			public float aspectThreshold = 1.77f;
			public Vector3 value = Vector3.zero;
		}
		
		[SerializeField] private List<LayoutData> posData = new List<LayoutData>();
		[SerializeField] private List<LayoutData> scaleData = new List<LayoutData>();
		
		//通常状態のスクリーン座標をデフォルトで入れる。
		private Vector3 def_pos = Vector3.zero;
		/// <summary>
		/// Captured from the target in Start and returned when a list is empty.
		/// </summary>
		private Vector3 def_scale = Vector3.zero;
		
		void Start()
		{
			if(target == null){
				target = transform;
			}
			def_pos = target.localPosition;
			def_scale = target.localScale;
			
			OnReposition();
		}

		void Update()
		{
			if(!runOnlyOnce){
				OnReposition();
			}
		}
		
		public void OnReposition ()
		{
			// Start and Update also run in the editor, so this gate keeps edit-time changes
			// opt-in.
			if(!Application.isPlaying){
				if(!editUpdate){return;}
			}
			float aspect = (float)Screen.width / (float)Screen.height;
			
			if(enablePosition && posData.Count > 0){
				target.localPosition = GetValue(aspect, posData, def_pos);
			}
			if(enableScale && scaleData.Count > 0){
				target.localScale = GetValue(aspect, scaleData, def_scale);
			}
		}
		
		Vector3 GetValue(float aspect, List<LayoutData> data, Vector3 def)
		{
			if(data == null || data.Count == 0){
				return def;
			}
			// Sorts each list in place, from the highest threshold down, on every call, so the
			// serialized order changes to match.
			data.Sort(delegate(LayoutData A, LayoutData B) {
				float c = B.aspectThreshold - A.aspectThreshold;
				if(c == 0.0f){return 0;}
				return c < 0.0f ? -1 : 1;
			});
			Vector3 r = def;
			// Example: thresholds 2.0 (value A) and 1.5 (value B). Aspect 2.2 gives A, 1.4 gives
			// B, and 1.8 gives t = (2.0 - 1.8) / 0.5 = 0.4, which is 40% of the way from A to B.
			if(aspect >= data[0].aspectThreshold){
				r = data[0].value;
			}else if(aspect <= data[data.Count-1].aspectThreshold){
				r = data[data.Count-1].value;
			}else{
				for(int i=0; i<data.Count-1; i++){
					float m = data[i].aspectThreshold;
					float k = data[i+1].aspectThreshold;
					// When the aspect equals a middle threshold, two pairs match. The later pair
					// wins with t = 0, which gives the same value as the earlier pair's t = 1.
					if(m >= aspect && aspect >= k){
						float t = (m - aspect) / (m - k);
						r = Vector3.Lerp(data[i].value, data[i+1].value, t);
					}
				}
			}
			
			
			return r;
		}
	}
}
