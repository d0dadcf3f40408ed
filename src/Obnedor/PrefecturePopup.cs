/*
 * Runs the prefecture popup for the unlimited mode. It maps the current round to a prefecture
 * number from 1 to 51 and shows that prefecture's sprites, name, score and body text. Init must
 * come first: it stores the scene manager that the Round setter, Start and every view update use.
 * It also turns asset bundle auto caching on for the popup's lifetime and restores the old setting
 * in OnDestroy. Tapping the challenge button does not close the popup right away; it asks the
 * scene manager for a new stage and closes when that finishes.
 */
namespace Obnedor
{
    using System;
    using System.Collections;
    using UnityEngine;
    using Shanghai;

    /// <summary>
    /// 都道府県ポップアップ.
    /// </summary>
    public class PrefecturePopup : SimplePopup
    {
        /// <summary>
        /// ループもの最大数をセーブデータをみて修正しているので
        /// それ用に最大数にもなる数値
        /// </summary>
        private const int MAX_ROUND = 51;
        /// <summary>
        /// 都道府県ビュー
        /// </summary>
        [SerializeField]
        private GameObject prefectureView;

        /// <summary>
        ///  全土地ビュー
        /// </summary>
        [SerializeField]
        private GameObject japanView;

        /// <summary>
        /// 県の枠
        /// </summary>
        [SerializeField]
        private UISprite prefectureFrame;

        /// <summary>
        /// 県の塗りつぶし画像
        /// </summary>
        [SerializeField]
        private UISprite prefectureFill;

        /// <summary>
        /// 黒スクリーン
        /// </summary>
        [SerializeField]
        private UISprite background;

        /// <summary>
        /// スコアラベル
        /// </summary>
        [SerializeField]
        private UILabel scoreLabel;
        
        /// <summary>
        /// 日本地図ビュー
        /// </summary>
        [SerializeField]
        private JapanMapView japanMapView;

        /// <summary>
        /// 日本全体地図に切り替えるスイッチ
        /// </summary>
        [SerializeField]
        private SwitchButton allMapViewSwitch;

        /// <summary>
        /// 現在挑んでいる都道府県の周回数
        /// </summary>
        /// <value>0から始まる</value>
        private int round;

        /// <summary>
        /// ユニリミのシーン管理クラスのPrefecturePopupに関わる参照
        /// </summary>
        private Unlimited_ShanghaiSceneManager scene;

        /// <summary>
        /// 沖縄ロード失敗対応により、ここで保持している設定値を一時的に変え、ここで戻す処理
        /// </summary>
        private bool assetBundleAutoCaching;

        /// <summary>
        /// 周回数
        /// </summary>
        /// <value>0から始まる周回数</value>
        public int Round
        {
            get { return round; }
            set
            {
                round = value;
                // Every assignment updates the scene's stage label and redraws the whole view.
                scene.SetStageLabel(value);
                UpdateView();
            }
        }

        /// <summary>
        /// 県データのNo
        /// </summary>
        /// <value>県データのNo</value>
        public int No
        {
            // Wraps within 1 to 51. For example, Round 0 with ContinueRound 1 gives 1, and Round
            // 51 with ContinueRound 1 gives 51 % 51 + 1, which is 1. If Round plus ContinueRound
            // is 0, C#'s remainder gives -1, so the result is 0.
            get { return (Round + scene.ContinueRound - 1) % MAX_ROUND + 1; }
        }

        public void Init(Unlimited_ShanghaiSceneManager scene, int round)
        {
            // scene has to be set before Round is assigned, because the Round setter calls into
            // scene.
            this.scene  = scene;

            // The previous caching setting is kept here so OnDestroy can restore it.
            this.assetBundleAutoCaching = Shanghai.ResourceManager.assetBundleAutoCaching;
            // 本当はインターバルを挟んで二回処理行いたいができないので、
            // ポップアップを出している間にあらかじめキャッシュして置く
            Shanghai.ResourceManager.assetBundleAutoCaching = true;

            Round       = round;

            // The loading display stays until CheckLoading sees the Japan map finish loading.
            ShowNowLoading(true, true);
            StartCoroutine(CheckLoading());
        }

        /// <summary>
        /// 開始処理.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            // Depends on Init having run first, since scene is used here.
            scene.SetStatePrefecture();

            // The switch shows either the single prefecture view or the whole Japan view, never
            // both.
            allMapViewSwitch.Callback = enable => {
                prefectureView.SetActive(!enable);
                japanView.SetActive(enable);
            };
        }

        /// <summary>
        /// ロード処理
        /// </summary>
        /// <returns>ロードを行うコールバック</returns>
        private IEnumerator CheckLoading()
        {
            // The first frame is skipped before the load state is polled.
            yield return null;
            while (!japanMapView.isLoadFinish)
            {
                yield return null;
            }

            HideNowloading();
            DeleteNowLoading();
        }

        /// <summary>
        /// ビュー更新.
        /// </summary>
        private void UpdateView()
        {
            // カージを設定する.
            SetTexture();
            // SetTitle has to run before SetBody, because the body is formatted with Title.
            SetTitle();
            SetScore();
            SetBody();
            // シーンに入る前に削除するので都道府県ポップアップ側ではDestoryを行わない
            japanMapView.Round = (Round + scene.ContinueRound - 1) % MAX_ROUND + 1;
        }

        /// <summary>
        /// 都道府県のタイトル設定.
        /// </summary>
        private void SetTitle()
        {
            // The number is padded to two digits, so No 5 gives the key "prefecture_name_05".
            Title = Localization.Get(System.String.Format("prefecture_name_{0:D2}",No));
        }

        /// <summary>
        /// 都道府県のスコア設定.
        /// </summary>
        private void SetScore()
        {
            // A total score of 0 is shown as dashes instead of a number.
            if (scene.TotalScore == 0)
            {
                scoreLabel.text = "-------";
            }
            else
            {
                scoreLabel.text = scene.TotalScore.ToString();
            }
        }

        /// <summary>
        /// 都道府県の本文設定.
        /// </summary>
        private void SetBody()
        {
            // No 51 picks pattern 3 and No 27 picks pattern 2. Any other number above 1 picks
            // pattern 1, and 1 or below picks pattern 0.
            var patern = 0;
            //　沖縄のみでエフェクト入り本文表示
            if (No == MAX_ROUND)
            {
                patern = 3;
            }
            //　島根県のみで松江ジメジメエフェクト本文表示
            else if (No == 27)
            {
                patern = 2;
            }
            //　なまえ入りのエフェクトと名前表示
            else if(No > 1)
            {
                patern =1 ;
            }
            //　埼玉ポップアップ本文表示
            else
            {
                patern = 0;                            
            }

            string body = Localization.Get(System.String.Format("popup_prefecture_body{0}", patern));
            Body = System.String.Format(body, Title);
        }

        /// <summary>
        /// 挑戦ボタンクリック
        /// </summary>
        public override void OnClose()
        {
            // Closing is deferred to StartGame, which calls the base OnClose once the new stage is
            // ready.
            StartGame();
        }

        /// <summary>
        /// ゲームスタート
        /// </summary>
        private void StartGame()
        {
            StartCoroutine(scene.NewStage(()=>
            {
                // Unity's overloaded null check skips the close if the popup was destroyed while
                // the stage was loading.
                if (this != null)
                {
                    base.OnClose();
                }
            }));
        }

        /// <summary>
        /// テクスチャ設定.
        /// </summary>
        private void SetTexture()
        {
            // アトラス先はNo-1番
            int setNo = Round;

            // シーンのほうで２回回っているかで、県情報が入っているアトラス名を決定
            setNo = No;
            
            // Sprite names use No padded to three digits, so No 7 gives "men007" and "line007"
            // from the same atlas. Both are assigned in the load callback.
            Shanghai.ResourceManager.LoadUIAtlas(Shanghai.ResourceManager.NormalizeBundleName("blackhole_fill"), "Blackhole_Fill", (atlas) =>
            {
                prefectureFill.atlas = atlas;
                prefectureFill.spriteName = System.String.Format("men{0:D3}",setNo);

                prefectureFrame.atlas = atlas;
                prefectureFrame.spriteName = System.String.Format("line{0:D3}",setNo);
            });

            Shanghai.ResourceManager.LoadUIAtlas(Shanghai.ResourceManager.NormalizeBundleName("blackhole_map"), "Blackhole_Map", (atlas) =>
            {
                // 背景
                background.atlas = atlas;
                background.spriteName = "popup_back";
            });
        }

        /// <summary>
        /// Raises the destroy event.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Releases the three bundles this popup's views use.
            AssetBundleHolder.ReleaseAssetBundle("blackhole_map", true);
            AssetBundleHolder.ReleaseAssetBundle("blackhole_fill", true);
            AssetBundleHolder.ReleaseAssetBundle("blackhole_small", true);

            // Restores the caching setting saved in Init. If Init never ran, this writes the
            // field's default value, false.
            Shanghai.ResourceManager.assetBundleAutoCaching = this.assetBundleAutoCaching;
        }
    }
}
