/*
 * Plays the black hole stage clear effect once its art is loaded. Awake hides the progress view,
 * caches the Animation and starts loading: one UI atlas fills every sprite slot, and three
 * particle textures go onto shared materials. Playback starts in the callback of the shooting star
 * load, or at once if that load reports failure. While downloads are still queued or running, a
 * progress bar is shown and fed from the file or bundle loader. CallAnimationFinish passes the end
 * of the effect on to FinishAnimationEvent when a listener is set.
 */
using System;
using UnityEngine;
using Shanghai;

namespace Obnedor
{
    public class BlackholeStageClearDirection : MonoBehaviour
    {
        public Action FinishAnimationEvent { get; set; }

        [SerializeField]
        private UISprite[] stageClearTextures;

        [SerializeField]
        private UISprite[] frost1Textures;

        [SerializeField]
        private UISprite[] frost2Textures;

        [SerializeField]
        private UISprite[] lineTextures;

        [SerializeField]
        private UISprite[] lightTextures;

        [SerializeField]
        private UISprite[] particleFlashTextures;

        [SerializeField]
        private UISprite centerLightLargeTexture;

        [SerializeField]
        private UISprite centerLightSmallTexture;

        [SerializeField]
        private UISprite dragonFinishTexture;

        [SerializeField]
        private UISprite backLightTexture;

        [SerializeField]
        private Material rayMaterial;

        [SerializeField]
        private Material lightMaterial;

        [SerializeField]
        private Material shootingStarMaterial;

        [SerializeField]
        private AssetBundleDownloadProgress progress;

        private Animation anim;

        private void Awake()
        {
            // Kept hidden until SetTexture finds a pending download, so the bar does not appear
            // when nothing is being fetched.
            progress.gameObject.SetActive(false);

            // 自分のGameObjectに付いているAnimationコンポーネントを取得
            anim = GetComponent<Animation>();

            // UIテクスチャをセットする
            SetTexture();
        }

        /// <summary>
        /// UIテクスチャとリソース画像をセットする
        /// </summary>
        private void SetTexture()
        {
            // Sprite names for the letter slots in order; stageClearTextures needs at least ten
            // entries, and only the first ten are given a sprite.
            string[] stageClearChars = new string[] { "S", "T", "A", "G", "E", "C", "L", "E", "A", "R" };

            // UIテクスチャをロードしてセットする
            Shanghai.ResourceManager.LoadUIAtlas(Shanghai.ResourceManager.NormalizeBundleName("blackhole_clear"), "Blackhole_Clear", delegate(UIAtlas atlas)
            {
                for (int i = 0; i < stageClearChars.Length; i++)
                {
                    stageClearTextures[i].atlas = atlas;
                    stageClearTextures[i].spriteName = stageClearChars[i];
                }

                foreach (UISprite frost1 in frost1Textures)
                {
                    frost1.atlas = atlas;
                    frost1.spriteName = "frost_01";
                }

                foreach (UISprite frost2 in frost2Textures)
                {
                    frost2.atlas = atlas;
                    frost2.spriteName = "frost_02";
                }

                foreach (UISprite line in lineTextures)
                {
                    line.atlas = atlas;
                    line.spriteName = "line";
                }

                foreach (UISprite light in lightTextures)
                {
                    light.atlas = atlas;
                    light.spriteName = "center_star_BIG";
                }

                foreach (UISprite particleFlash in particleFlashTextures)
                {
                    particleFlash.atlas = atlas;
                    particleFlash.spriteName = "center_star_BIG";
                }

                centerLightLargeTexture.atlas = atlas;
                centerLightLargeTexture.spriteName = "center_lignt_BIG";

                centerLightSmallTexture.atlas = atlas;
                centerLightSmallTexture.spriteName = "center_lignt";

                dragonFinishTexture.atlas = atlas;
                dragonFinishTexture.spriteName = "ryu";

                backLightTexture.atlas = atlas;
                backLightTexture.spriteName = "center_start_BIG";
            });

            // These textures go onto materials rather than sprites, so every renderer that shares
            // a material picks them up.
            Shanghai.ResourceManager.LoadTexture(Shanghai.ResourceManager.NormalizeBundleName("blackhole_particle"), "Particle", delegate(Texture texture)
            {
                rayMaterial.mainTexture = texture;
            });

            Shanghai.ResourceManager.LoadTexture(Shanghai.ResourceManager.NormalizeBundleName("blackhole_particle"), "center_light_BIG", delegate(Texture texture)
            {
                lightMaterial.mainTexture = texture;
            });

            // Playback is tied only to this load; the ray and light texture loads are not waited
            // on.
            bool loadResult = Shanghai.ResourceManager.LoadTexture(Shanghai.ResourceManager.NormalizeBundleName("blackhole_particle"), "shooting_star", delegate(Texture texture)
            {
                //リソースロードが終わったら演出実行
                shootingStarMaterial.mainTexture = texture;
                // Also hides the bar, even if it was shown for an ongoing download.
                anim.Play();
                progress.gameObject.SetActive(false);
            });

            // ダウンロードがまだ進行中か
            if (FileDownLoader.QueueLength > 0 || FileDownLoader.isLoading)
            {

                // A queued or running download means the callback may come later, so the bar shows
                // progress until then.
                progress.gameObject.SetActive(true);
                // バーを更新するデリゲートをセット
                progress.onUpdateProgress = OnUpdateFileDownloading;
                // Polling once here puts the current value on the bar before any later OnUpdate.
                progress.OnUpdate(); // 一度手動で呼び出して表示を初期化しておく
            }

            // A false result is taken to mean no callback will start playback, so it starts here
            // instead.
            if (loadResult == false)
            {
                anim.Play();
                progress.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// ダウンロード中ならそのプログレス、そうでなければ 1 を返す
        /// </summary>
        /// <returns></returns>
        private float OnUpdateFileDownloading()
        {
            // File downloads are checked before asset bundle loads; once neither is busy 1 is
            // returned, which makes the progress view drop this delegate.
            if (FileDownLoader.isLoading)
            {
                return FileDownLoader.currentProgress;
            }
            else if (AssetBundleLoader.isLoading)
            {
                return AssetBundleLoader.currentProgress;
            }
            else
            {
                return 1.0f;
            }
        }

        public void CallAnimationFinish()
        {
            if (FinishAnimationEvent != null)
            {
                FinishAnimationEvent();
            }
        }
    }
}
