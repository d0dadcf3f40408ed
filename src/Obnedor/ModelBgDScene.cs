/*
 * Loads the four textures of the ns_bg_d bundle (ot001, ot002, ot003 and ot005) onto their
 * Inspector-assigned materials. Completion follows the ot005 request alone: its callback sets
 * isLoadFinish and notifies the caller, and if that request returns false, Load does both at once.
 */
using Shanghai;
using System;
using UnityEngine;

namespace Obnedor
{
    public class ModelBgDScene : ModelBgSceneBase
    {
        [SerializeField] private MaterialDatas materialDatas;

        private string BUNDLE_NAME { get { return Shanghai.ResourceManager.NormalizeBundleName("ns_bg_d"); } }

        public override void Load(Action callback)
        {
            isLoadFinish = false;

            Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "NS_BGD_ot001", texture =>
            {
                SetTexture(materialDatas._NS_BGD_ot001, texture);
            });

            Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "NS_BGD_ot002", texture =>
            {
                SetTexture(materialDatas._NS_BGD_ot002, texture);
            });

            Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "NS_BGD_ot003", texture =>
            {
                SetTexture(materialDatas._NS_BGD_ot003, texture);
            });

            // ot004 is not requested here; ot005 is the last request and the only one that signals
            // completion.
            bool exist = Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "NS_BGD_ot005", texture =>
            {
                SetTexture(materialDatas._NS_BGD_ot005, texture);
                isLoadFinish = true;
                if (callback != null)
                {
                    callback();
                }
            });
            // A false result from the ot005 request means Load finishes here rather than waiting
            // for its callback.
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
            public Material _NS_BGD_ot001;
            public Material _NS_BGD_ot002;
            public Material _NS_BGD_ot003;
            public Material _NS_BGD_ot005;
        }
        #endregion MaterialDatas
    }
}
