/*
 * Loads seven textures from the ns_bg_c asset bundle and makes each one the main texture of a
 * matching material assigned in the Inspector. Load issues all the requests one after another.
 * Only the final request, NS_BGC_ot007, marks the scene loaded and calls back, so readiness does
 * not depend on the first six requests. If that last request returns false, Load finishes at once.
 */
using Shanghai;
using System;
using UnityEngine;

namespace Obnedor
{
    public class ModelBgCScene : ModelBgSceneBase
    {
        /// <summary>
        /// Each field must be assigned in the Inspector, because SetTexture writes mainTexture on
        /// it without a null check.
        /// </summary>
        [SerializeField] private MaterialDatas materialDatas;

        private string BUNDLE_NAME { get { return Shanghai.ResourceManager.NormalizeBundleName("ns_bg_c"); } }

        public override void Load(Action callback)
        {
            isLoadFinish = false;

            Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "NS_BGC_ot001", texture =>
            {
                SetTexture(materialDatas._NS_BGC_ot001, texture);
            });

            Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "NS_BGC_ot002", texture =>
            {
                SetTexture(materialDatas._NS_BGC_ot002, texture);
            });

            Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "NS_BGC_ot003", texture =>
            {
                SetTexture(materialDatas._NS_BGC_ot003, texture);
            });

            Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "NS_BGC_ot004", texture =>
            {
                SetTexture(materialDatas._NS_BGC_ot004, texture);
            });

            Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "NS_BGC_ot005", texture =>
            {
                SetTexture(materialDatas._NS_BGC_ot005, texture);
            });

            Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "NS_BGC_ot006", texture =>
            {
                SetTexture(materialDatas._NS_BGC_ot006, texture);
            });

            // The result of this last request alone decides whether Load waits for a callback or
            // finishes on its own.
            bool exist = Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "NS_BGC_ot007", texture =>
            {
                SetTexture(materialDatas._NS_BGC_ot007, texture);
                isLoadFinish = true;
                if (callback != null)
                {
                    callback();
                }
            });

            // When the request reports false, the scene is marked loaded and the caller is
            // notified here, so the caller does not wait on the lambda above.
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
            public Material _NS_BGC_ot001;
            public Material _NS_BGC_ot002;
            public Material _NS_BGC_ot003;
            public Material _NS_BGC_ot004;
            public Material _NS_BGC_ot005;
            public Material _NS_BGC_ot006;
            public Material _NS_BGC_ot007;
        }
        #endregion MaterialDatas
    }
}
