/*
 * Shows prefectures on a map up to the current Round; setting Round redraws through UpdateView.
 * UpdateView loads two UI atlases. The first gives the frame, base and background sprites. In the
 * second one's callback, each prefecture before Round is shown as cleared and the one equal to
 * Round gets a selection arrow. isLoadFinish is false while loading and becomes true when the
 * second callback runs or its load is not started.
 */
using UnityEngine;

namespace Obnedor
{
	public class JapanMapView : MonoBehaviour
	{
		[SerializeField]
		protected PrefectureView[] prefectureViewsJs;
		[SerializeField]
		protected PrefectureView[] prefectureViewsUs;
		[SerializeField]
		protected GameObject[] prefectureRoots;

		[SerializeField]
		protected UISprite mapFrameSprite;
		[SerializeField]
		protected UISprite mapBgSprite;
		[SerializeField]
		protected UISprite bgSprite;

		[SerializeField]
		protected GameObject jsView;
		[SerializeField]
		protected GameObject usView;

		public bool isLoadFinish { get; protected set; }

		int round;
		public int Round {
			get {
				return round; 
			}
			set {
				round = value;
				UpdateView();
			}
		}

		bool isUpdateView = false;
		public void UpdateView()
		{
			// A call made during a load is dropped, so a Round set in that window is stored but
			// not drawn until UpdateView runs again.
			if (isUpdateView) {
				// 表示更新中なら何もしない
				return;
			}

			isUpdateView = true;
			isLoadFinish = false;

			// 各atlas読込
			// map_s
			Shanghai.ResourceManager.LoadUIAtlas(Shanghai.ResourceManager.NormalizeBundleName("blackhole_map"), "Blackhole_Map", (atlas) => 
			                            {
				
				mapFrameSprite.atlas = atlas;
				mapFrameSprite.spriteName = "japan_line";
				
				mapBgSprite.atlas = atlas;
				mapBgSprite.spriteName = "japan_base";

				bgSprite.atlas = atlas;
				bgSprite.spriteName = "frame_back";
			});

			// small_js
			var success = Shanghai.ResourceManager.LoadUIAtlas(Shanghai.ResourceManager.NormalizeBundleName("blackhole_small"),"Blackhole_Small", (atlas) => 
			    {
					jsView.SetActive(true);
					
					for (var index = 0; index < prefectureViewsJs.Length; index++) {
						var view = prefectureViewsJs[index];
						// With Round 3, indexes 0 and 1 are cleared, index 2 is current, and the
						// loop stops at index 3; prefectureRoots needs at least Round entries.
						if (index + 1 > Round) {
							break;
						}
						
						view.Round = index + 1;
						if(index + 1 < Round) {
							// clear
							view.Show(false, atlas);
						}
						else if(index + 1 == Round) {
							// now
							var flip = ShanghaiTools.CreateFromResourcePrefabInParent("Prefabs/UI/ViewParts/PrefectureSelectArrow", prefectureRoots[index].gameObject);
							flip.transform.localScale = new Vector3(0.3f, 0.3f, 1.0f); // スケールで大きさ変わるらしい
							
							view.Show(true, atlas);
						}
						else {
							// stay
						}
						
					}

					isLoadFinish = true;
					isUpdateView = false;
			});
			
			if (!success) {
				// 読込しない場合はここで終了
			    isLoadFinish = true;
				isUpdateView = false;
			}
		}


	}
}
