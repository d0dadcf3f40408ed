/*
 * Loads the wall background. Load requests sixteen textures from one asset bundle and passes each
 * to SetTexture with its matching material from the serialized MaterialDatas. isLoadFinish is
 * cleared at the start and is set again, with the callback run, only in the handler for the final
 * request, Tree02. The other handlers only assign textures. If LoadTexture returns false for
 * Tree02, loading is marked finished and the callback runs at once.
 */
using UnityEngine;
using Shanghai;

namespace Obnedor
{
	public class ModelBgWallScene : ModelBgSceneBase
	{
		[SerializeField]
		private MaterialDatas		materialDatas;

		/// <summary>
		/// Recomputed on each read, so every LoadTexture call passes the name through
		/// NormalizeBundleName again.
		/// </summary>
		private string				BUNDLE_NAME	
		{
			get
			{
				return Shanghai.ResourceManager.NormalizeBundleName("ns_bg_wall");
			}
		}

		public override void Load(System.Action callback)
		{
			isLoadFinish = false;

			Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "bird", (Texture texture) => 
				{
					SetTexture(materialDatas._bird, texture);
				});

			Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "Brick01", (Texture texture) => 
				{
					SetTexture(materialDatas._Brick01, texture);
				});

			Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "Brick02", (Texture texture) => 
				{
					SetTexture(materialDatas._Brick02, texture);
				});

			Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "Brick03", (Texture texture) => 
				{
					SetTexture(materialDatas._Brick03, texture);
				});

			Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "cloud", (Texture texture) => 
				{
					SetTexture(materialDatas._cloud, texture);
				});

			Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "Floor03", (Texture texture) => 
				{
					SetTexture(materialDatas._Floor03, texture);
				});

			Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "floor128", (Texture texture) => 
				{
					SetTexture(materialDatas._floor128, texture);
				});

			Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "Fog", (Texture texture) => 
				{
					SetTexture(materialDatas._Fog, texture);
				});

			Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "Grass02", (Texture texture) => 
				{
					SetTexture(materialDatas._Grass02, texture);
				});

			Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "Mountain", (Texture texture) => 
				{
					SetTexture(materialDatas._Mountain, texture);
				});

			Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "Shadow", (Texture texture) => 
				{
					SetTexture(materialDatas._Shadow, texture);
				});

			Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "Snow2", (Texture texture) => 
				{
					SetTexture(materialDatas._Snow2, texture);
				});

			Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "Snow3", (Texture texture) => 
				{
					SetTexture(materialDatas._Snow3, texture);
				});

			Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "Snow4", (Texture texture) => 
				{
					SetTexture(materialDatas._Snow4, texture);
				});

			Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "Tree", (Texture texture) => 
				{
					SetTexture(materialDatas._Tree, texture);
				});

			// Only this request's return value is checked; the earlier calls discard theirs.
			bool isExists = Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "Tree02", (Texture texture) => 
				{
					SetTexture(materialDatas._Tree02, texture);

					isLoadFinish = true;

					// callback may be null, in which case only isLoadFinish reports completion.
					if(callback != null)
					{
						callback();
					}
				});

			if(!isExists)
			{
				isLoadFinish = true;

				if(callback != null)
				{
					callback();
				}
			}
		}

		/// <summary>
		/// Serialized so each material can be assigned in the Inspector. Adding a texture here
		/// means adding both a field and a LoadTexture call in Load.
		/// </summary>
		[System.Serializable]
		private struct MaterialDatas
		{
			public Material _bird;
			public Material _Brick01;
			public Material _Brick02;
			public Material _Brick03;
			public Material _cloud;
			public Material _Floor03;
			public Material _floor128;
			public Material _Fog;
			public Material _Grass02;
			public Material _Mountain;
			public Material _Shadow;
			public Material _Snow2;
			public Material _Snow3;
			public Material _Snow4;
			public Material _Tree;
			public Material _Tree02;
		}
	}
}
