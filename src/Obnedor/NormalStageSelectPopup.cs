/*
 * Runs the tap-to-select popup for a normal stage. It shows the area icon, stage name, best score,
 * difficulty, rank and stamina, plus a scaled-down preview of the stage's tile layout, and starts
 * the main game from the left button. UpdateView sets the shared flags isAdFlg and isOverStamina.
 * OnClickLeftButton reads them after its guards pass, then takes one of two paths. With
 * communication on, it runs SendStageInfo, which leads either to GoToShanghaiScene or to
 * SendMainStatus, GameStart and an animated heart before GoToShanghaiScene. Without communication,
 * it plays the stamina animation and jumps straight to GoToShanghaiScene. The scene change waits
 * until the popup has finished closing.
 */
namespace Obnedor
{
    using UnityEngine;
    using Shanghai;
    using ShanghaiLib;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// 通常ステージタップ選択ポップアップ
    /// </summary>
    public class NormalStageSelectPopup : StageSelectPopup
    {
        /// <summary>
        /// 完了時に遷移するシーン
        /// </summary>
        private const string NEXT_SCENE = "shanghai";

        /// <summary>
        /// 星座アイコンスプライト
        /// </summary>
        [SerializeField]
        private UISprite areaIconSprite;

        /// <summary>
        /// 難易度表示
        /// </summary>
        [SerializeField]
        private DifficultyView difficultyView;

        /// <summary>
        /// ランクラベル
        /// </summary>
        [SerializeField]
        private UILabel rankLabel;

        /// <summary>
        /// 貝根
        /// </summary>
        [SerializeField]
        private GameObject seltaroRoot;

        /// <summary>
        /// スタミナ消費表示
        /// </summary>
        [SerializeField]
        private ConsumeStaminaView staminaView;

        /// <summary>
        /// スタミナ消費数表示（5以上）
        /// </summary>
        [SerializeField]
        private StaminaCountOverView staminaCountOverView;

        /// <summary>
        /// アトラス
        /// </summary>
        [SerializeField]
        private UIAtlas atlas;

        /// <summary>
        /// ビジビリティコントローラ
        /// </summary>
        [SerializeField]
        private VisibleController visibleController;

        /// <summary>
        /// スタミナ移動TweenPosition
        /// </summary>
        [SerializeField]
        private SimpleBezierTweenPosition heartTP;

        /// <summary>
        /// スタミナが減っていく時のハートのTweenAlpha
        /// </summary>
        [SerializeField]
        private TweenAlpha heartTA;

        /// <summary>
        /// スタミナが減っていく時のハートのTweenScale
        /// </summary>
        [SerializeField]
        private TweenScale heartTS;

        /// <summary>
        /// スタミナ移動の終了地点
        /// </summary>
        [SerializeField]
        private Transform heartEndTarget;

        /// <summary>
        /// 五つ以上ある時
        /// </summary>
        [CompactAttribute]
        protected Vector2 seltaroAreaSize = new Vector2(400f, 266);

        /// <summary>
        /// AD
        /// </summary>
        [SerializeField]
        private GameObject AdButtonParent;

        /// <summary>
        /// デバッグ用 最後に成功したシード値ラベル
        /// </summary>
        [SerializeField]
        private UILabel debug_lastSuccessSeedLabel;

        /// <summary>
        /// デバッグ用 次回使用シード値ラベル
        /// </summary>
        [SerializeField]
        private UILabel debug_nextUseSeedLabel;

        /// <summary>
        /// デバッグ用 牌数ラベル
        /// </summary>
        [SerializeField]
        private UILabel debug_seltaroCountLabel;

        /// <summary>
        /// デバッグ用 次回使用シード値入力欄
        /// </summary>
        [SerializeField]
        private UIInput debug_nextUseSeedInput;

        /// <summary>
        /// 広告ボタン
        /// </summary>
        private AdVideoCheckButton adbutton;

        /// <summary>
        /// スタミナ数をオーバーしているか
        /// </summary>
        private bool isOverStamina;

        /// <summary>
        /// 広告を見てる最中か
        /// </summary>
        private bool isAdFlg;

        /// <summary>
        /// シーン管理クラス
        /// </summary>
        private StageSelectVer2SceneManager sceneManager;

        /// <summary>
        /// スリープ中か
        /// </summary>
        private bool isPause = false;

        /// <summary>
        /// 開始処理
        /// </summary>
        protected override void Start()
        {
            base.Start();
            sceneManager = ShanghaiTools.FindObject<StageSelectVer2SceneManager>();
            // When no StageSelectVer2SceneManager is found, nothing is subscribed, so the stamina
            // view is never refreshed by the status callback.
            if (sceneManager != null)
            {
                // The handler is removed again in OnDestroy.
                sceneManager.onCallMainStatusFinish += OnCallMainStatusFinish;
            }

            ShanghaiStatus shanghaiStatus = UserDataUtil.GetShanghaiStatus();
            // The ad button is built only when three things hold: the stamina count is at or below
            // AdManager.AD_VIDEO_ENABLE_STAMINA_COUNT, an ad video is ready, and the ad cool time
            // has finished. In every other case adbutton stays null.
            if (ShStatus.StaminaCnt <= AdManager.AD_VIDEO_ENABLE_STAMINA_COUNT && admanager.isReadyAdVideo && admanager.FinishAdCoolTime)
            {
                AdButtonInit();
            }
        }

        /// <summary>
        /// 広告ボタンの表示演出
        /// </summary>
        private void ShowAdButton()
        {
            // AdButtonInit calls this method by its name string through Invoke, so renaming it
            // breaks that call silently.
            if (adbutton != null)
            {
                adbutton.anim.Play();
            }
        }

        // アプリがスリープ復帰から実行される関数(unity関数)
        void OnApplicationPause(bool pause)
        {
            // スリープ中
            if (pause)
            {
                // Only the pause side is handled here. The flag is cleared in
                // OnCallMainStatusFinish, not on resume, and until then OnClickLeftButton ignores
                // taps.
                isPause = true;
            }
        }

        /// <summary>
        /// When true, CanPlayMainGame skips the stamina sufficiency check.
        /// </summary>
        public bool IsPurchased { get; set; }

        /// <summary>
        /// 貝殻の状態取得の通信が終わった時送られるコールバック
        /// </summary>
        private void OnCallMainStatusFinish()
        {
            ShanghaiStatus shanghaiStatus = UserDataUtil.GetShanghaiStatus();

            // Exactly one of the two stamina views ends up active, chosen by the isOverStamina
            // value that UpdateStaminaView computed last.
            staminaCountOverView.gameObject.SetActive(isOverStamina);
            staminaView.gameObject.SetActive(!isOverStamina);

            if (isOverStamina)
            {
                //--- スタミナ消費表示（末尾削る静的用）---
                staminaCountOverView.StaminaCount = shanghaiStatus.StaminaCnt;
            }
            else
            {
                //--- スタミナ消費表示 ---
                staminaView.StaminaCount = shanghaiStatus.StaminaCnt;
            }

            // Clears the pause guard so the left button works again once fresh status has arrived.
            isPause = false;
        }

        /// <summary>
        /// Raises the destroy event.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy ();
            if (sceneManager != null)
            {
                // Without this unsubscribe, the scene manager would keep calling into this
                // destroyed popup's components.
                sceneManager.onCallMainStatusFinish -= OnCallMainStatusFinish;
            }
        }

        /// <summary>
        /// ビュー更新.
        /// </summary>
        protected override void UpdateView()
        {
            // 広告フラグの取得
            isAdFlg = admanager.GetFlg("normalEmptyStamina");

            // Init side.
            visibleController.Change(isAdFlg);

            // Must run before the left button is used, because it sets isOverStamina, which
            // OnCallMainStatusFinish, OnClickLeftButton and _GameStart all rely on.
            UpdateStaminaView();
            CreateMiniYama();
            base.UpdateView();
        }

        /// <summary>
        /// 貝根を生成します
        /// </summary>
        private void CreateMiniYama()
        {
            // A separate ShanghaiManager is loaded from the stage's dat file only to get the tile
            // list for the preview.
            ShanghaiManager mini = new ShanghaiManager(0);
            mini.loadDatFile(data.DatFile.bytes);

            Debug.Log("<color=yellow>CreateMiniYama:" + data.DatFile.name + ":[" + mini.getSeltaroCount() + "]</color>");


            // Every tile's type and display type are overwritten with the same fixed SeltaroType,
            // so all preview tiles share one type.
            foreach(var seltaro in mini.seltaroList)
            {
                seltaro.type = new SeltaroType((SeltaroTypeCategory)5,1);
                seltaro.displayType = new SeltaroType((SeltaroTypeCategory)5,1);
            }
            var seltaroObjs = SeltaroDisplayObject.MatViewMake(seltaroRoot,mini.seltaroList.ToArray(),atlas);
            foreach(var seltaro in seltaroObjs)
            {
                // With colliders off, the preview tiles take no taps.
                seltaro.GetComponent<Collider>().enabled = false;
            }

            // The bounds are relative to seltaroRoot and are measured before scaling, so they are
            // in unscaled units.
            var bounds = NGUIMath.CalculateRelativeWidgetBounds(seltaroRoot.transform);

            // The preview is scaled evenly to fit seltaroAreaSize. For example, bounds of 800x400 give
            // min(400/800, 266/400) = 0.5. An empty layout gives zero bounds, and the division is
            // then by zero.
            float scaleX = seltaroAreaSize.x / bounds.size.x;
            float scaleY = seltaroAreaSize.y / bounds.size.y;
            float scale = Mathf.Min( scaleX, scaleY );
    
            seltaroRoot.transform.localScale = new Vector3(scale,scale,1f);
            // Moving the root by the negated, scaled bounds center puts the layout's center at the
            // parent's origin. For example, a center of (100, -50) at scale 0.5 gives a position
            // of (-50, 25).
            seltaroRoot.transform.localPosition = new Vector3( bounds.center.x * -scale, bounds.center.y * -scale, seltaroRoot.transform.localPosition.z);
        }
        
        /// <summary>
        /// タイトル更新.
        /// </summary>
        protected override void UpdateTitle()
        {
            // The icon always uses CurrentArea. SendStageInfo and the debug labels switch to
            // CurrentAreaHard in hard mode.
            base.UpdateTitle();

            ShanghaiStatus shanghaiStatus = UserDataUtil.GetShanghaiStatus();

            // 星座のアイコン
            areaIconSprite.spriteName = StageDataUtil.GetConstellationSpriteName(shanghaiStatus.CurrentArea);
            
            // 面数の表示
            stageNameLabel.text =   System.String.Format(Localization.Get("stage_name"),data.StageNum);
        }
        
        /// <summary>
        /// スコア更新.
        /// </summary>
        protected override void UpdateScore()
        {
            base.UpdateScore();
            // Negative best scores are shown as 0, so -1 is displayed as "0".
            bestScoreLabel.text = Mathf.Max(this.data.bestScore, 0).ToString();
            difficultyView.Difficulty = this.data.StageLevel;
            rankLabel.text = StageDataUtil.GetRankString((STAGE_RANK)this.data.ClearedRank);
        }
        
        /// <summary>
        /// A count above 5 selects the count-over view: 6 uses it, 5 uses the heart view. Only the
        /// chosen view is activated here; the other keeps its active state until
        /// OnCallMainStatusFinish sets both.
        /// </summary>
        private void UpdateStaminaView()
        {
            ShanghaiStatus shanghaiStatus = UserDataUtil.GetShanghaiStatus();

            // スタミナ数をオーバーしているか
            isOverStamina = (shanghaiStatus.StaminaCnt > 5);

            if (isOverStamina)
            {
                //--- スタミナ消費表示（末尾削る静的用）---

                staminaCountOverView.gameObject.SetActive(true);
                staminaCountOverView.StaminaCount = shanghaiStatus.StaminaCnt;

            }
            else
            {
                //--- スタミナ消費表示 ---

                staminaView.gameObject.SetActive(true);
                staminaView.StaminaCount = shanghaiStatus.StaminaCnt;
            }
        }

        /// <summary>
        /// OnClickLeftButton
        /// </summary>
        public override void OnClickLeftButton()
        {
            // スリープ中なら自身を止める
            if (isPause)
            {
                // Taps are ignored while isPause is set.
                return;
            }

            if (isPushStart)
            {
                // isPushStart is set further down and is never cleared here, so only the first
                // accepted tap starts the game.
                return;
            }

            // On failure, CanPlayMainGame has already closed this popup and queued the stamina
            // shortage popup.
            if (!CanPlayMainGame())
            {
                return;
            }

            if(null != adbutton){
                // Clears the ad button's handler so it can't open the ad flow once the game is
                // starting.
                adbutton.button.onClick = null;
                admanager.ResetMainTimer();
            }
            DisableOperation();
            // GoToShanghaiScene reads nextScene later, inside its close callback.
            nextScene = NEXT_SCENE;
            isPushStart = true;
            // With communication on, the server decides between going straight in and paying
            // stamina first. Otherwise the stamina change below is only shown on screen.
            if (Renvotor.DebugTool.IS_COMMUNICATION)
            {
                SendStageInfo();
            }
            else
            {
                if (isOverStamina)
                {
                    // Lowers the displayed count by one before the count-over animation plays.
                    staminaCountOverView.StaminaCount--;
                    staminaCountOverView.PlayAnimation();
                }
                else
                {
                    staminaView.PlayAnimation(1);
                }
                // Unlike _GameStart, this path does not wait for the stamina animation to finish.
                GoToShanghaiScene();
            }
        }
        /// <summary>
        /// メインゲームにを遊べるか判定
        /// </summary>
        /// <returns></returns>
        bool CanPlayMainGame()
        {
            // 広告フラグありは文字が消えているし広告見れるのでチェックなど必要ない
            if (isAdFlg)
            {
                // With the ad flag set, the stamina check is skipped entirely.
                return true;
            }

            CommonManager commonManager = CommonManager.GetInstance();

            //スタミナが足りないなら足りない旨のポップアップ出して終わり
            if ( !commonManager.IsHard && !this.IsPurchased && UserDataUtil.IsSufficientStamina(1) != true)
            {
                // OnCloseFinish is assigned before OnClose so that the shortage popup opens after
                // this one has closed.
                OnCloseFinish = () => { OpenShortageStaminaPopup(); };
                OnClose();
                return false;
            }
            return true;
        }
        /// <summary>
        /// チュートリアル抜けた な ら 消費演出スタート
        /// </summary>
        private void GameStart()
        {
            // Called only after SendMainStatus succeeds.
            StartCoroutine(_GameStart());
        }

        /// <summary>
        /// スタミナ消費演出制御
        /// </summary>
        /// <returns>演出を制御するコルーチン</returns>
        private System.Collections.IEnumerator _GameStart()
        {
            // スタミナが減る
            if (isOverStamina)
            {
                // Same display decrement as the offline path in OnClickLeftButton.
                staminaCountOverView.StaminaCount--;
                staminaCountOverView.PlayAnimation();
            }
            else
            {
                staminaView.PlayAnimation(1);
            }

            // スタミナの移動に使うベジェ曲線の制御点
            List<Vector3> vs = new List<Vector3>();
            var parent = transform;

            Transform start = null;
            if (isOverStamina)
            {
                start = staminaCountOverView.GetHeartTransform();
            }
            else
            {
                start = staminaView.GetHeartTransform();
            }
            // The heart's start and end points are converted into this popup's local space,
            // because the curve is built in that space.
            Vector3 left = parent.InverseTransformPoint(start.transform.position);
            vs.Add(left);

            Vector3 right = parent.InverseTransformPoint(heartEndTarget.position);
            // The middle control point lies halfway along x and 256 units above the start. For
            // example, a start of (0,0) and an end of (200,-100) give (100,256,0).
            Vector3 latter = new Vector3(left.x + (right.x - left.x) * 0.5f, left.y + 256f, 0);
            vs.Add(latter);
            vs.Add(right);

            heartTP.Play(vs);
            heartTA.PlayForward();
            heartTS.PlayForward();
            // Waits first for both stamina views to stop playing, then for the bezier move to
            // finish and the alpha tween to disable itself.
            while (staminaCountOverView.isPlaying || staminaView.isPlaying)
            {
                yield return null;
            }

            while (heartTP.isFinish == false || heartTA.enabled)
            {
                yield return null;
            }

            // 演出を消す開始
            StartCoroutine(FadeOut());

            GoToShanghaiScene();
        }

        /// <summary>
        /// シャンハイシーンへの遷移
        /// </summary>
        protected override void GoToShanghaiScene()
        {
            if (commonManager.bhManager.BlackHole > 0)
            {
                // Any positive BlackHole value is reduced to 1, so 3 becomes 1, while 0 stays 0.
                commonManager.bhManager.BlackHole = 1;
            }

            ShanghaiStatus shanghaiStatus = UserDataUtil.GetShanghaiStatus();
            commonManager.AddNextSceneParam(NextSceneParamKey.UsePiece, shanghaiStatus.UsePiece, true );

            // 元々ある場合は削る
            bool isContain = commonManager.nextSceneParm.ContainsKey(NextSceneParamKey.StageLevelParam);
            // The old entry is removed first because Dictionary.Add throws ArgumentException on a
            // key that already exists.
            if (isContain)
            {
                commonManager.nextSceneParm.Remove(NextSceneParamKey.StageLevelParam);
            }
            commonManager.nextSceneParm.Add(NextSceneParamKey.StageLevelParam, data);

            // The scene change is deferred until this popup has finished closing.
            OnCloseFinish = () =>
            {
                SceneBase sceneBase = ShanghaiTools.FindObject<SceneBase>();
                sceneBase.SceneChange(nextScene, true);
            };
            OnClose();
        }

        /// <summary>
        /// スタミナ不足ポップアップを開くよ
        /// </summary>
        private void OpenShortageStaminaPopup()
        {
            ShanghaiStatus shanghaiStatus = UserDataUtil.GetShanghaiStatus();

            // When the recovery popup closes through either button, the status view is refreshed.
            // The scene manager is looked up again at that point.
            RecoverStaminaPopup popup = PopupUtil.CreatePopup<RecoverStaminaPopup>(true, true);
            popup.ShanghaiStatus = shanghaiStatus;

            popup.OnLeftButtonCloseFinish = popup.OnCloseFinish = () =>
            {
                StageSelectVer2SceneManager sceneManager2 = ShanghaiTools.FindObject<StageSelectVer2SceneManager>();
                sceneManager2.UpdateStatusView();
            };
        }

        /// <summary>
        /// ステージ情報を取得する.
        /// </summary>
        private void SendStageInfo()
        {
            Indicator.Show();
            // On timeout, the popup lets the user retry the whole request.
            Indicator.SetCallback(() =>
            {
                Indicator.OpenTimeOutPopup(true, () =>
                {
                    SendStageInfo();
                });
            });

            ShanghaiStatus shanghaiStatus = UserDataUtil.GetShanghaiStatus();

            var commonManager = CommonManager.GetInstance();
            bool ishard = commonManager.IsHard;

            // Hard mode sends the hard area, otherwise the normal area.
            SELECTED_AREA seleceted_area = (ishard == true ) ? shanghaiStatus.CurrentAreaHard: shanghaiStatus.CurrentArea;

            // Turns the zero-based constellation index into the one-based number the server gets,
            // so index 0 is sent as area 1.
            int area = StageDataUtil.GetConstellationIndex(seleceted_area) + 1;
            
            var param = new Dictionary<string, object>
            {
                { "area", area },
                { "stage", data.StageNum }
             };

            // A matching debug connection type switches CommunicationUtil into its debug mode.
            if (CommonManager.GetInstance().type == Renvotor.DebugTool.ConnectionType.NormalStageSelectPopup_SendStageInfo)
            {
                CommunicationUtil.isDebug = true;
            }

            CommunicationUtil.StageInfo(
                    (MFRequestData result) =>
                    {
                        //--- ステージレスポンスエラー ---
                        if (result.data == null &&
                            result.responseCode == "2000")
                        {
                            if (isAdFlg)
                            {
                                admanager.SetFlg("normalEmptyStamina", false);
                                GoToShanghaiScene();

                                // 通信のキャンセルはできない
                                isFinishCommunication = true;
                            }
                            else
                            {
                                SendMainStatus();
                            }
                        }
                        else
                        {
                            try
                            {
                                // 全てのステージ情報を保存
                                StageInfo stageInfo = new StageInfo(result);
                                // The first stage entry is what decides the purchased check below.
                                StageInfo.StageData stageData = stageInfo.StageDataList[0];
                                CommonManager commonManagerMyPage = CommonManager.GetInstance();
                                if (stageInfo.StageDataList.Count != 0)
                                {
                                    commonManagerMyPage.AddNextSceneParam(NextSceneParamKey.StageData, stageData);
                                }

                                // 購入済みならこの処理に
                                if (isAdFlg || stageData.purchased == 1)
                                {
                                    admanager.SetFlg("normalEmptyStamina", false);
                                    GoToShanghaiScene();

                                    // 通信のキャンセルはできない
                                    isFinishCommunication = true;
                                }
                                else
                                {
                                    // 進行中(クリア済み含む)
                                    SendMainStatus();
                                }
                            }
                            catch (Exception e)
                            {
                                // A parse failure shows a communication error whose retry calls
                                // SendStageInfo again.
                                PopupUtil.CommunicationError(result, true, () => SendStageInfo());
                                isFinishCommunication = true;
                                DeviceConsole.Log("-SH-:Exception " + e);
                            }
                        }
                        // Runs after every branch, including the exception branch.
                        Indicator.Stop();
                    }, "get", CommunicationUtil.CreateParam(param) , true);
        }

        /// <summary>
        /// メインステータスの取得
        /// </summary>
        private void SendMainStatus()
        {
            Indicator.Show();
            Indicator.SetCallback(() =>
            {
                Indicator.OpenTimeOutPopup(true, () =>
                {
                    SendMainStatus();
                });
            });
            // The timeout is reset, because this request can follow directly after SendStageInfo.
            Indicator.ResetTimeOut();

            var param = new Dictionary<string, object>();
            // Sends heart_payment as 1 with this request.
            param.Add ("heart_payment" , 1);

            if (CommonManager.GetInstance().type == Renvotor.DebugTool.ConnectionType.NormalStageSelectPopup_SendMainStatus)
            {
                CommunicationUtil.isDebug = true;
            }

            CommunicationUtil.MainStatus(
                                            (MFRequestData result) =>
                                            {
                                                try
                                                {
                                                    MainStatus mainStatus = new MainStatus(result);
                                                    ShanghaiStatus shanghaiStatus = UserDataUtil.GetShanghaiStatus();
                                                    // The returned status replaces the stored status
                                                    // before the stamina animation starts.
                                                    shanghaiStatus.SetMainStatus(mainStatus);
                                                    GameStart();
                                                }
                                                catch (ArgumentException e)
                                                {
                                                    PopupRoot popupRoot = PopupUtil.GetPopupRoot();
                                                    // Both catch branches do the same thing. They force
                                                    // the popup root to the front, close this popup, and
                                                    // then show the error. The error callback opens a
                                                    // fresh NormalStageSelectPopup for the same stage
                                                    // and releases the forced front.
                                                    popupRoot.ForceFront(true);
                                                    OnCloseFinish = () =>
                                                    {
                                                        PopupUtil.CommunicationError(result, false, () =>
                                                        {
                                                            var popup = PopupUtil.CreatePopup<NormalStageSelectPopup>(true, true);
                                                            popup.StageDataColumn = data;
                                                            popupRoot.ForceFront(false);
                                                        });
                                                    };
                                                    OnClose();
                                                    DeviceConsole.Log("-SH-:Exception " + e);
                                                }
                                                catch (Exception e)
                                                {
                                                    PopupRoot popupRoot = PopupUtil.GetPopupRoot();
                                                    popupRoot.ForceFront(true);
                                                    OnCloseFinish = () =>
                                                    {
                                                        PopupUtil.CommunicationError(result, false, () =>
                                                        {
                                                            var popup = PopupUtil.CreatePopup<NormalStageSelectPopup>(true, true);
                                                            popup.StageDataColumn = data;
                                                            popupRoot.ForceFront(false);
                                                        });
                                                    };
                                                    OnClose();
                                                    DeviceConsole.Log("-SH-:Exception " + e);
                                                }
                                                // Runs on success and on failure alike.
                                                isFinishCommunication = true;
                                                Indicator.Stop();
                                            }, CommunicationUtil.CreateParam(param) , true);
        }

        /// <summary>
        /// 広告ボタンのInit
        /// </summary>
        private void AdButtonInit()
        {
            // 広告ボタンの作成
            adbutton = admanager.CreateAdVideoCheckButton(AdButtonParent, "normalEmptyStamina");
            adbutton.button.onClick += (SimpleButton btn) =>
            {
                // This popup closes before the ad recovery popup opens. If that popup is closed, a
                // new stage select popup is built for the same stage.
                OnClose();
                AdVideoRecoverStaminaPopup popup = PopupUtil.CreatePopup<AdVideoRecoverStaminaPopup>(true, true);
                popup.OnCloseFinish = () => ReOpenStageSelectPopup();
                popup.OnLeftButtonCloseFinish = () =>
                {
                    // The success and failure handlers are registered only when the left button is
                    // chosen, right before the ad starts.
                    admanager.onWatchAdVideoSuccess = OnAdWatchSuccess;
                    admanager.onWatchAdVideoFailure = OnAdWathFailure;
                    // 本当は普通のスタミナで挑んでる時だよ！だけど他と合わせる為に別処理にする
                    admanager.SetFlg( "normalFewStamina" ) ;
                    admanager.StartAdVideoWatch();
                };
            };
            OnOpenFinish += () =>
            {
                // The button animation plays 0.25 seconds after the popup has finished opening.
                base.Invoke("ShowAdButton",0.25f);
            };
        }
        /// <summary>
		/// 広告を見終わったらメインゲームに移動する.
		/// </summary>
		private void OnAdWatchSuccess()
        {
            // Repeats the parameter setup of GoToShanghaiScene. It then changes scene directly
            // with NEXT_SCENE instead of going through OnClose, because this popup was already
            // closed when the ad flow began.
            if ( commonManager.bhManager.BlackHole > 0){
                commonManager.bhManager.BlackHole = 1;
            }

			// シーン情報を保存.
            commonManager.AddNextSceneParam(NextSceneParamKey.UsePiece, ShStatus.UsePiece, true);

            // 元々ある場合は削る
            bool isContain = commonManager.nextSceneParm.ContainsKey(NextSceneParamKey.StageLevelParam);
            if ( isContain )
            {
                commonManager.nextSceneParm.Remove( NextSceneParamKey.StageLevelParam);
            }
            commonManager.nextSceneParm.Add( NextSceneParamKey.StageLevelParam , data );

            var sceneBase = ShanghaiTools.FindObject<SceneBase>();
            sceneBase.SceneChange(NEXT_SCENE, true);
		}

		/// <summary>
		/// 広告が見終わってないならステージ選択出す
		/// </summary>
		private void OnAdWathFailure()
        {
			// Clears the ad flag and resets the main timer before the popup is rebuilt.
			admanager.SetFlg( false );
			admanager.ResetMainTimer();

			ReOpenStageSelectPopup();
		}

		/// <summary>
		/// ステージセレクトポップアップ生成
		/// </summary>
		private void ReOpenStageSelectPopup()
        {
			// Builds a new popup instance. Only StageDataColumn is carried over.
			var popup = PopupUtil.CreatePopup<NormalStageSelectPopup>(true, true);
			popup.StageDataColumn = data;
		}

        #region Debugメニュー関係

        /// <summary>
        /// '次回ステージで使用する乱数シード値'の入力/デバッグメニューのセットボタン
        /// </summary>
        public void Debug_SetNextUseSeed()
        {

        }

        /// <summary>
        /// '次回ステージで使用する乱数シード値'の入力/入力欄からのセット
        /// </summary>
        public void Debug_SetNextUseSeedFromInput()
        {

        }

        /// <summary>
        /// '次回ステージで使用する乱数シード値'の入力/デバッグメニューのクリアボタン
        /// </summary>
        public void Debug_DeleteNextUseSeed()
        {

        }

        /// <summary>
        /// デバッグ用情報表示ラベルの更新
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        private void Debug_UpdateDebugInfo()
        {
            // The debug labels show seed data from the hard or normal set, chosen by the current
            // mode. Because of the Conditional attribute, calls to this method are removed in
            // builds without DEBUG.
            RandomSeedData.SeedData seedData = dataManager.SeedData.GetConstellationSeedData(commonManager.IsHard);
            SELECTED_AREA area = commonManager.IsHard? ShStatus.CurrentAreaHard: ShStatus.CurrentArea;

            int successSeed    = seedData.GetSuccessSeed( area , data.StageNum);

            // A negative success seed means none is stored, and the label shows "無効".
            if (successSeed >= 0)
            {
                debug_lastSuccessSeedLabel.text = successSeed.ToString();
            }
            else
            {
                debug_lastSuccessSeedLabel.text = "無効";
            }

            if (seedData.IsValidityNextUseSeed())
            {
                debug_nextUseSeedLabel.text = seedData.GetNextUseSeed().ToString();
            }
            else
            {
                debug_nextUseSeedLabel.text = "未設定";
            }
        }
        #endregion
    } 
}
