/*
 * Loads twelve textures from the ns_bg_stone bundle onto the scene's materials, with several
 * textures shared between two materials. The morning and evening textures are collected into one
 * two-slot array, which the evening callback passes to the CameraAnimation through SetBgTextures.
 * Completion follows the moya_02 request: its callback sets isLoadFinish and calls the caller
 * back, and a false return from it makes Load finish immediately.
 */
using Shanghai;
using System;
using UnityEngine;

namespace Obnedor
{
    public class ModelBgStoneScene : ModelBgSceneBase
    {
        /// <summary>
        /// There are fifteen material slots for twelve requests, because bird, bird_wing and
        /// evening_night each feed two materials.
        /// </summary>
        [SerializeField] private MaterialDatas materialDatas;
        [SerializeField] private CameraAnimation cameraAnimation;

        private string BUNDLE_NAME { get { return Shanghai.ResourceManager.NormalizeBundleName("ns_bg_stone"); } }

        public override void Load(Action callback)
        {
            isLoadFinish = false;
            
            Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "bird", texture =>
            {
                SetTexture(materialDatas._bird, texture);
                SetTexture(materialDatas._bird2, texture);
            });

            Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "bird_wing", texture =>
            {
                SetTexture(materialDatas._bird_wing, texture);
                SetTexture(materialDatas._bird_wing2, texture);
            });

            Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "butterfly", texture =>
           {
               SetTexture(materialDatas._butterfly, texture);
           });

            Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "PoppyKaben_flower", texture =>
            {
                SetTexture(materialDatas._PoppyKaben_flower, texture);
            });

            Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "ground", texture =>
            {
                SetTexture(materialDatas._ground, texture);
            });

            // Shared by the two lambdas below: slot 0 receives morining_noon and slot 1 receives
            // evening_night.
            Texture[] textures = new Texture[2];
            Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "morining_noon", texture =>
            {
                SetTexture(materialDatas._morining_noon, texture);
                textures[0] = texture;
            });

            // The evening texture goes to the two materials named _morining_noon2 and
            // _morining_noon_00.
            Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "evening_night", texture =>
            {
                SetTexture(materialDatas._morining_noon2, texture);
                SetTexture(materialDatas._morining_noon_00, texture);
                textures[1] = texture;
                // SetBgTextures is called only from this callback. Slot 0 holds the morning
                // texture here only if the morining_noon callback has already run; otherwise that
                // slot is still null at this call.
                cameraAnimation.SetBgTextures(textures);
            });

            Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "NS_BGbh_ot00", texture =>
            {
                SetTexture(materialDatas._NS_BGbh_ot00, texture);
            });

            Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "NS_BGbh_ot003", texture =>
            {
                SetTexture(materialDatas._NS_BGbh_ot003, texture);
            });

            Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "Opa_obj", texture =>
            {
                SetTexture(materialDatas._Opa_obj, texture);
            });

            Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "moya", texture =>
            {
                SetTexture(materialDatas._moya, texture);
            });

            // moya_02 is the final request and the only one whose callback reports completion.
            bool exist = Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "moya_02", texture =>
           {
               SetTexture(materialDatas._moya_02, texture);
               isLoadFinish = true;
               if (callback != null)
               {
                   callback();
               }
           });
            // A false result from moya_02 means the scene is flagged loaded and the caller
            // notified without waiting, even though the other callbacks, including the one that
            // feeds cameraAnimation, may not have run.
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
            public Material _bird;

            public Material _bird_wing;

            public Material _bird2;

            public Material _bird_wing2;

            public Material _butterfly;

            public Material _PoppyKaben_flower;

            public Material _ground;

            public Material _morining_noon;

            public Material _morining_noon2;

            public Material _morining_noon_00;

            public Material _NS_BGbh_ot00;

            public Material _NS_BGbh_ot003;

            public Material _Opa_obj;

            public Material _moya;

            public Material _moya_02;
        }
        #endregion MaterialDatas
    }
}
