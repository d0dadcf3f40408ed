/*
 * Loads eight textures from the ns_bg_sakura bundle onto the scene's Inspector-assigned materials,
 * and reuses the mountain texture for the grass material. Completion rides on the Tree request:
 * its callback flags the scene loaded, enables the river UV animation and then notifies the
 * caller. A false return from that request finishes Load directly.
 */
using Shanghai;
using System;
using UnityEngine;

namespace Obnedor
{
    public class ModelBgSakuraScene : ModelBgSceneBase
    {
        [SerializeField] private MaterialDatas materialDatas;
        /// <summary>
        /// Only the Tree callback enables this; the false-return branch of Load leaves its enabled
        /// state as it was.
        /// </summary>
        [SerializeField] private UVmapAnimation riverFallAnimation;

        private string BUNDLE_NAME { get { return Shanghai.ResourceManager.NormalizeBundleName("ns_bg_sakura"); } }

        public override void Load(Action callback)
        {
            isLoadFinish = false;

            Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "Bridge", texture =>
            {
                SetTexture(materialDatas._Bridge, texture);
            });

            Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "Env", texture =>
            {
                SetTexture(materialDatas._Env, texture);
            });

            // Grass and mountain share one texture, so replacing that image in the bundle changes
            // both materials.
            Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "mountain", texture =>
            {
                SetTexture(materialDatas._mountain, texture);
                SetTexture(materialDatas._grass, texture);
            });

            Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "River", texture =>
            {
                SetTexture(materialDatas._River, texture);
            });

            Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "round_water", texture =>
            {
                SetTexture(materialDatas._round_water, texture);
            });

            Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "sakuraBranch", texture =>
            {
                SetTexture(materialDatas._sakuraBranch, texture);
            });

            Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "Sky", texture =>
            {
                SetTexture(materialDatas._Sky, texture);
            });

            bool exist = Shanghai.ResourceManager.LoadTexture(BUNDLE_NAME, "Tree", texture =>
            {
                SetTexture(materialDatas._Tree, texture);
                isLoadFinish = true;
                // This is enabled before the caller is notified, so the animation is already on
                // when callback executes.
                riverFallAnimation.enabled = true;
                if (callback != null)
                {
                    callback();
                }
            });
            // On a false return the scene is marked loaded, but riverFallAnimation is not enabled.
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
            public Material _Bridge;
            public Material _Env;
            public Material _grass;
            public Material _mountain;
            public Material _River;
            public Material _round_water;
            public Material _sakuraBranch;
            public Material _Sky;
            public Material _Tree;
        }
        #endregion MaterialDatas
    }
}
