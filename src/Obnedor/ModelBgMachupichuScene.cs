/*
 * Dresses the ns_bg_machupichu scene by loading thirteen named textures from its bundle and
 * writing each one onto one or more Inspector-assigned materials through SetTexture. The requests
 * are issued back to back, and nothing in Load waits on the earlier ones. Only the Tree request's
 * callback marks the scene loaded and calls the caller back. A false return from that request
 * completes Load immediately, even if earlier callbacks have not yet run.
 */
using Shanghai;
using System;
using UnityEngine;

namespace Obnedor
{
    public class ModelBgMachupichuScene : ModelBgSceneBase
    {
        /// <summary>
        /// There are fourteen material slots, one more than the number of texture requests, because
        /// the Fog texture is shared by _bird_mat and _Fog.
        /// </summary>
        [SerializeField] private MaterialDatas materialDatas;

        private string BUNDLE_NAME { get { return Shanghai.ResourceManager.NormalizeBundleName("ns_bg_machupichu"); } }

        public override void Load(Action callback)
        {
            isLoadFinish = false;

            // A single Fog texture is assigned to both the bird and the fog materials, so the two
            // always show the same image.
            Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "Fog", texture =>
            {
                SetTexture(materialDatas._bird_mat, texture);
                SetTexture(materialDatas._Fog, texture);
            });

            Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "Brick_01", texture =>
            {
                SetTexture(materialDatas._Brick_01, texture);
            });

            Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "Brick_02", texture =>
            {
                SetTexture(materialDatas._Brick_02, texture);
            });

            Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "Brick_03", texture =>
            {
                SetTexture(materialDatas._Brick_03, texture);
            });

            Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "Brick_04", texture =>
            {
                SetTexture(materialDatas._Brick_04, texture);
            });

            Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "Grass", texture =>
            {
                SetTexture(materialDatas._Grass, texture);
            });

            Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "Mountain_01", texture =>
            {
                SetTexture(materialDatas._Mountain_01, texture);
            });

            Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "Mountain_02", texture =>
            {
                SetTexture(materialDatas._Mountain_02, texture);
            });

            // The key string is matched against the bundle's asset names, independently of the
            // field name it feeds.
            Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "Moutain_Fog", texture =>
            {
                SetTexture(materialDatas._Mountain_Fog, texture);
            });

            Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "Rock", texture =>
            {
                SetTexture(materialDatas._Rock, texture);
            });

            Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "Sky", texture =>
            {
                SetTexture(materialDatas._Sky, texture);
            });

            Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "Step", texture =>
            {
                SetTexture(materialDatas._Step, texture);
            });

            // Tree is the last request, and on the normal path its callback is the only place
            // where the load is marked finished.
            bool exist = Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "Tree", texture =>
            {
                SetTexture(materialDatas._Tree, texture);
                isLoadFinish = true;
                if (callback != null)
                {
                    callback();
                }
            });
            // A false result means the Tree callback is not relied on, so the scene is flagged
            // loaded and the caller is notified here.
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
            public Material _bird_mat;
            public Material _Brick_01;
            public Material _Brick_02;
            public Material _Brick_03;
            public Material _Brick_04;
            public Material _Fog;
            public Material _Grass;
            public Material _Mountain_01;
            public Material _Mountain_02;
            public Material _Mountain_Fog;
            public Material _Rock;
            public Material _Sky;
            public Material _Step;
            public Material _Tree;
        }
        #endregion MaterialDatas
    }
}
