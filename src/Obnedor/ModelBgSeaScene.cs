/*
 * Loads four textures (bg_sea_01, 03, 05 and 11) from the ns_bg_sea bundle onto the matching
 * materials. The bg_sea_11 callback then marks the scene loaded, enables the sea UV animation and
 * notifies the caller. If the bg_sea_11 request returns false, Load marks the scene loaded and
 * notifies the caller itself, without enabling the animation.
 */
using Shanghai;
using System;
using UnityEngine;

namespace Obnedor
{
    public class ModelBgSeaScene : ModelBgSceneBase
    {
        [SerializeField] private MaterialDatas materialDatas;
        /// <summary>
        /// Enabled only from the bg_sea_11 callback, after that material has received its texture.
        /// </summary>
        [SerializeField] private UVmapAnimation seaAnimation;

        private string BUNDLE_NAME { get { return Shanghai.ResourceManager.NormalizeBundleName("ns_bg_sea"); } }

        public override void Load(Action callback)
        {
            isLoadFinish = false;

            Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "bg_sea_01", texture =>
            {
                SetTexture(materialDatas._bg_sea_01, texture);
            });

            Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "bg_sea_03", texture =>
            {
                SetTexture(materialDatas._bg_sea_03, texture);
            });

            Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "bg_sea_05", texture =>
            {
                SetTexture(materialDatas._bg_sea_05, texture);
            });

            // Only this last request drives completion; the three earlier requests are not
            // awaited.
            bool exist = Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "bg_sea_11", texture =>
            {
                SetTexture(materialDatas._bg_sea_11, texture);
                isLoadFinish = true;
                seaAnimation.enabled = true;
                if (callback != null)
                {
                    callback();
                }
            });
            if (!exist)
            {
                isLoadFinish = true;
                if (callback != null)
                {
                    callback();
                }
            }
        }

        #region MaterialDatas
        [Serializable]
        private struct MaterialDatas
        {
            public Material _bg_sea_01;
            public Material _bg_sea_03;
            public Material _bg_sea_05;
            public Material _bg_sea_11;
        }
        #endregion MaterialDatas
    }
}
