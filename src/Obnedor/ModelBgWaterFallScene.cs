/*
 * Loads the waterfall background. Twelve textures, WF_BG_001 to WF_BG_012, are requested from one
 * bundle, and each is passed to SetTexture with its material. Only the handler for WF_BG_012 sets
 * isLoadFinish, enables every UVmapAnimation in waterFallAnimations, and runs the callback. When
 * that last request returns false, loading is marked finished and the callback runs, but the
 * animations are left as they were.
 */
using UnityEngine;
using Shanghai;

namespace Obnedor
{
	public class ModelBgWaterFallScene : ModelBgSceneBase
	{
		[SerializeField]
		private MaterialDatas		materialDatas;
		/// <summary>
		/// These are switched on only once the last texture arrives, so the water does not scroll
		/// before its textures are set.
		/// </summary>
		[SerializeField]
		private UVmapAnimation[]	waterFallAnimations;


		private string				BUNDLE_NAME	
		{
			get
			{
				return Shanghai.ResourceManager.NormalizeBundleName("ns_bg_water_fall");
			}
		}

		public override void Load(System.Action callback)
		{
			isLoadFinish = false;

			Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "WF_BG_001", (Texture texture) => 
				{
					SetTexture(materialDatas._WF_BG_001, texture);
				});

			Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "WF_BG_002", (Texture texture) => 
				{
					SetTexture(materialDatas._WF_BG_002, texture);
				});

			Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "WF_BG_003", (Texture texture) => 
				{
					SetTexture(materialDatas._WF_BG_003, texture);
				});

			Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "WF_BG_004", (Texture texture) => 
				{
					SetTexture(materialDatas._WF_BG_004, texture);
				});

			Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "WF_BG_005", (Texture texture) => 
				{
					SetTexture(materialDatas._WF_BG_005, texture);
				});

			Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "WF_BG_006", (Texture texture) => 
				{
					SetTexture(materialDatas._WF_BG_006, texture);
				});

			Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "WF_BG_007", (Texture texture) => 
				{
					SetTexture(materialDatas._WF_BG_007, texture);
				});

			Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "WF_BG_008", (Texture texture) => 
				{
					SetTexture(materialDatas._WF_BG_008, texture);
				});

			Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "WF_BG_009", (Texture texture) => 
				{
					SetTexture(materialDatas._WF_BG_009, texture);
				});

			Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "WF_BG_010", (Texture texture) => 
				{
					SetTexture(materialDatas._WF_BG_010, texture);
				});

			Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "WF_BG_011", (Texture texture) => 
				{
					SetTexture(materialDatas._WF_BG_011, texture);
				});

			// Only this request's return value is checked; the earlier calls discard theirs.
			bool isExists = Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "WF_BG_012", (Texture texture) => 
				{
					SetTexture(materialDatas._WF_BG_012, texture);

					isLoadFinish = true;

					for(int i = 0; i < waterFallAnimations.Length; i++)
					{
						waterFallAnimations[i].enabled = true;
					}

					if(callback != null)
					{
						callback();
					}
				});

			// This path skips enabling waterFallAnimations.
			if(!isExists)
			{
				isLoadFinish = true;

				if(callback != null)
				{
					callback();
				}
			}
		}

		[System.Serializable]
		private struct MaterialDatas
		{
			public Material _WF_BG_001;
			public Material _WF_BG_002;
			public Material _WF_BG_003;
			public Material _WF_BG_004;
			public Material _WF_BG_005;
			public Material _WF_BG_006;
			public Material _WF_BG_007;
			public Material _WF_BG_008;
			public Material _WF_BG_009;
			public Material _WF_BG_010;
			public Material _WF_BG_011;
			public Material _WF_BG_012;
		}
	}
}
