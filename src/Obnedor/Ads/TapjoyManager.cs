/*
 * Wraps the Tapjoy SDK for three ad kinds: rewarded video, normal video and interstitial. Each
 * kind is tracked by a request placement and a success placement. A Request method creates a
 * placement by name and requests content. The static TJPlacement events are hooked while the
 * component is enabled in play mode. They are routed back by name matching, which either promotes
 * the placement to its success slot or clears it, and then raise the caller's delegates. Show
 * methods play only a promoted placement whose content is ready, and later SDK events clear the
 * slots so a new request can be made. Rewarded videos also start a dismiss-timeout coroutine,
 * which later events cancel.
 */
using System;
using System.Collections;
using UnityEngine;
using TapjoyUnity;
using System.Collections.Generic;
using System.Threading;

namespace Obnedor.Ads
{
    /// <summary>
    /// Being a MonoBehaviour lets the class run the timeout coroutine and tie event subscription to
    /// OnEnable and OnDisable. CreateManager may add the TapjoyManagerForEditor subclass instead,
    /// so callers work through this type.
    /// </summary>
    public class TapjoyManager : MonoBehaviour
    {
        /// <summary>
        /// Every Log call feeds this per-instance history, which is exposed through the LogManager
        /// property.
        /// </summary>
        private LogManager m_logManager = new LogManager();

        // マネージャーを作成する.
        public static TapjoyManager CreateManager(GameObject parent = null, bool useEditorManager = true, bool forcedUseEditorManager = false)
        {
            // Each call builds a fresh GameObject, and the caller keeps the returned component as
            // its handle.
            GameObject manager = new GameObject("TapjoyManager");
            if (parent != null)
            {
                // Parenting puts the manager in the caller's hierarchy, so its lifetime follows
                // the parent's.
                manager.transform.parent = parent.transform;
            }

            // Resetting the local transform places the manager at the parent's origin, or at the
            // world origin when there is no parent.
            manager.transform.localPosition = Vector3.zero;
            manager.transform.localRotation = Quaternion.identity;
            manager.transform.localScale = Vector3.one;

            TapjoyManager tapjoy = null;
            // The editor subclass is chosen when forced, or when requested while running in the
            // editor. With the default arguments, a device build gets the plain TapjoyManager.
            if (forcedUseEditorManager || (useEditorManager && Application.isEditor))
            {
                tapjoy = manager.AddComponent<TapjoyManagerForEditor>();
            }
            else
            {
                tapjoy = manager.AddComponent<TapjoyManager>();
            }
            if (parent == null)
            {
                // Only a root object is marked to survive scene loads; a parented manager is
                // destroyed along with its parent.
                DontDestroyOnLoad(manager);
            }
            return tapjoy;
        }

        /// <summary>
        /// 動画視聴時の最大猶予時間（秒）.<br />
        /// 動画視聴結果が返却されないまま、Tapjoyから制御が戻らなかった場合の<br />
        /// ゲーム側に制御を返す為のタイムアウト処理を行う.<br />
        /// </summary>
        protected float m_dismissTimeout = 6.0f;

        /// <summary>ログ出力接頭辞.</summary>
        protected string m_logPrefix = "TJM:";

        // 動画リクエストオブジェクト.
        protected TJPlacement m_rewardedVideoRequestPlacement = null;

        // 動画出力許可確認オブジェクト.
        protected TJPlacement m_rewardedVideoSuccessPlacement = null;

        // 通常動画リクエストオブジェクト.
        protected TJPlacement m_normalVideoRequestPlacement = null;

        // 通常動画出力許可確認オブジェクト.
        protected TJPlacement m_normalVideoSuccessPlacement = null;

        // インタースティシャルファレクス参照情報(リクエストplacement).
        protected TJPlacement m_interstitialRequestPlacement = null;

        // インタースティシャルファレクス参照情報(サクセスplacement).
        protected TJPlacement m_interstitialSuccessPlacement = null;

        // 接続通知
        public delegate void OnNotificationHandler();
        public OnNotificationHandler OnConnectionSuccess = null;

        /// <summary>
        /// リワード動画リクエスト成功時に呼ばれる処理.<br />
        /// 外部から設定できるようにしている.<br />
        /// </summary>
        public OnNotificationHandler OnRewardedVideoRequestSuccess = null;

        /// <summary>
        /// リワード動画リクエスト失敗時に呼ばれる処理.<br />
        /// 外部から設定できるようにしている.<br />
        /// </summary>
        public OnNotificationHandler OnRewardedVideoRequestFailure = null;

        /// <summary>
        /// リワード動画コンテンツ表示(再生開始)時に呼ばれる処理.<br />
        /// 外部から設定できるようにしている.<br />
        /// 広告が表示されたタイミングになります.<br />
        /// リワード表示のカウントダウンの開始等、広告が見えるようになった<br />
        /// タイミングで行いたい処理は、このタイミングで行う必要があるので<br />
        /// 注意してください.<br />
        /// </summary>
        public OnNotificationHandler OnRewardedVideoStart = null;

        /// <summary>
        /// リワード動画コンテンツの表示が終了した時に発生する<br />
        /// 外部から設定できるようにしている.<br />
        /// ユーザーが最後まで視聴しなかったり、1/3以下しか<br />
        /// 見せずに動画を閉じてしまった場合もここに飛んでくる<br />
        /// ので注意する事.<br />
        /// 動画が見れたかの精査は別途OnVideoCompleteで行う事.<br />
        /// この通知はリワードの成否の有無に関わらず、動画が終了した時<br />
        /// 必ず発生する.<br />
        /// </summary>
        public OnNotificationHandler OnRewardedVideoDismiss = null;

        /// <summary>
        /// リワード動画再生完了時に呼ばれる処理.<br />
        /// 外部から設定できるようにしている.<br />
        /// リワードの成否はここで取得した内容で行う.<br />
        /// OnVideoCompleteの次にOnRewardRequestの通知が来る.<br />
        /// </summary>
        public OnNotificationHandler OnRewardedVideoPlayComplete = null;

        /// <summary>
        /// リワード動画再生失敗時に呼ばれる処理.<br />
        /// 外部から設定できるようにしている.<br />
        /// リワード動画の再生に失敗した場合はここに来る.<br />
        /// リワードの失敗として取り扱う.<br />
        /// </summary>
        public OnNotificationHandler OnRewardedVideoPlayFailure = null;

        /// <summary>
        /// リワード動画のタイムアウト時に呼ばれる処理.<br />
        /// 外部から設定できるようにしている.<br />
        /// リワード状態の取得はないので注意する事.<br />
        /// </summary>
        public OnNotificationHandler OnRewardedVideoDismissTimeout = null;

        /// <summary>
        /// The reward delegate type passes on the item id and quantity from OnRewardRequest
        /// unchanged.
        /// </summary>
        public delegate void OnNotificationRewardRequestHandler(string itemId, int quantity);

        /// <summary>
        /// リワード動画コンテンツのユーザーリワード通知.<br />
        /// 外部から設定できるようにしている.<br />
        /// 通知デリゲートは以下の形となる.<br />
        /// string: itemId: リワードを付与する実アイテムのid.<br />
        /// int: quantity: リワードを付与する実アイテムの個数.<br />
        /// </summary>
        public OnNotificationRewardRequestHandler OnRewardedVideoRewardRequest = null;

        /// <summary>
        /// 通常動画リクエスト成功時に呼ばれる処理.<br />
        /// 外部から設定できるようにしている.<br />
        /// </summary>
        public OnNotificationHandler OnNormalVideoRequestSuccess = null;

        /// <summary>
        /// 通常動画リクエスト失敗時に呼ばれる処理.<br />
        /// 外部から設定できるようにしている.<br />
        /// </summary>
        public OnNotificationHandler OnNormalVideoRequestFailure = null;

        /// <summary>
        /// 通常動画コンテンツ表示(再生開始)時に呼ばれる処理.<br />
        /// 外部から設定できるようにしている.<br />
        /// 広告が表示されたタイミングになります.<br />
        /// </summary>
        public OnNotificationHandler OnNormalVideoStart = null;

        /// <summary>
        /// 通常動画コンテンツの表示が終了した時に発生する<br />
        /// 外部から設定できるようにしている.<br />
        /// ユーザーが最後まで視聴しなかったり、1/3以下しか<br />
        /// 見せずに動画を閉じてしまった場合もここに飛んでくる<br />
        /// ので注意する事.<br />
        /// 動画が見れたかの精査は別途OnVideoCompleteで行う事.<br />
        /// この通知はリワードの成否の有無に関わらず、動画が終了した時<br />
        /// 必ず発生する.<br />
        /// </summary>
        public OnNotificationHandler OnNormalVideoDismiss = null;

        /// <summary>
        /// 通常動画再生完了時に呼ばれる処理.<br />
        /// 外部から設定できるようにしている.<br />
        /// </summary>
        public OnNotificationHandler OnNormalVideoPlayComplete = null;

        /// <summary>
        /// 通常動画再生失敗時に呼ばれる処理.<br />
        /// 外部から設定できるようにしている.<br />
        /// </summary>
        public OnNotificationHandler OnNormalVideoPlayFailure = null;

        /// <summary>
        /// インタースティシャルリクエスト成功時に呼ばれる処理.<br />
        /// 外部から設定できるようにしている.<br />
        /// </summary>
        public OnNotificationHandler OnInterstitialRequestSuccess = null;

        /// <summary>
        /// インタースティシャルリクエスト失敗時に呼ばれる処理.<br />
        /// 外部から設定できるようにしている.<br />
        /// </summary>
        public OnNotificationHandler OnInterstitialRequestFailure = null;

        /// <summary>
        /// インタースティシャル表示時(表示直後)に呼ばれる処理.<br />
        /// 外部から設定できるようにしている.<br />
        /// </summary>
        public OnNotificationHandler OnInterstitialShow = null;

        /// <summary>
        /// インタースティシャルクローズ時に呼ばれる処理.<br />
        /// 外部から設定できるようにしている.<br />
        /// </summary>
        public OnNotificationHandler OnInterstitialDismiss = null;

        /// <summary>
        /// OnInterstitialDismissが呼ばれて、インタースティシャルの挙動が完了した<br />
        /// 後に呼ばれる処理.<br />
        /// 使用者側で利用する.<br />
        /// </summary>
        public OnNotificationHandler OnInterstitialShowComplete = null;

        /// <summary>
        /// ディスミス時に消せなくなる問題暫定対応用の<br />
        /// 猶予時間計測コルーチン.<br />
        /// </summary>
        protected Coroutine m_dismissTimeoutCoroutine = null;

        /// <summary>
        /// NotificationCenterの登録済フラグ.<br />
        /// </summary>
        protected bool m_setCallback = false;

        /// <summary>
        /// ログ出力のON/OFF.<br />
        /// </summary>
        public bool OutputConsoleLog = true;

        /// <summary>
        /// Exposes the stored history, so callers can read the log lines even when OutputConsoleLog
        /// keeps them off the console.
        /// </summary>
        public LogManager LogManager { get { return this.m_logManager; } }
        #region プロパティ
        // リワード動画プレースメント.
        public virtual TJPlacement RewardedVideoPlacement
        {
            get
            {
                // The success slot is preferred because it holds a placement whose request came
                // back with content. Otherwise the pending request is returned, or null when
                // neither exists.
                if (this.m_rewardedVideoSuccessPlacement != null)
                {
                    return this.m_rewardedVideoSuccessPlacement;
                }
                if (this.m_rewardedVideoRequestPlacement != null)
                {
                    return this.m_rewardedVideoRequestPlacement;
                }
                return null;
            }
        }

        // 通常動画プレースメント.
        public virtual TJPlacement NormalVideoPlacement
        {
            get
            {
                // Uses the same success-then-request fallback as RewardedVideoPlacement, applied
                // to the normal video slots.
                if (this.m_normalVideoSuccessPlacement != null)
                {
                    return this.m_normalVideoSuccessPlacement;
                }
                if (this.m_normalVideoRequestPlacement != null)
                {
                    return this.m_normalVideoRequestPlacement;
                }
                return null;
            }
        }

        // インタースティシャルプレースメント.
        public virtual TJPlacement InterstitialPlacement
        {
            get
            {
                // Uses the same success-then-request fallback, applied to the interstitial slots.
                if (this.m_interstitialSuccessPlacement != null)
                {
                    return this.m_interstitialSuccessPlacement;
                }
                if (this.m_interstitialRequestPlacement != null)
                {
                    return this.m_interstitialRequestPlacement;
                }
                return null;
            }
        }

        // Tapjoy接続済フラグ.
        public virtual bool IsConnected
        {
            // The value is read from the SDK on every access rather than cached, so it follows the
            // SDK's current state.
            get { return Tapjoy.IsConnected; }
        }

        // リワード動画再生可能フラグ.
        public virtual bool IsReadyRewardedVideo
        {
            get
            {
                // A placement that sits only in the request slot reads as not ready; it must first
                // be promoted by OnRequestSuccess.
                if (this.m_rewardedVideoSuccessPlacement != null)
                {
                    // Both checks must pass. Available means the request returned content, and
                    // ready means the content can be shown now.
                    return this.m_rewardedVideoSuccessPlacement.IsContentAvailable() && this.m_rewardedVideoSuccessPlacement.IsContentReady();
                }
                return false;
            }
        }

        // 通常動画再生可能フラグ.
        public virtual bool IsReadyNormalVideo
        {
            get
            {
                if (this.m_normalVideoSuccessPlacement != null)
                {
                    // Same two-step readiness check as the rewarded video, applied to the normal
                    // video success slot.
                    return this.m_normalVideoSuccessPlacement.IsContentAvailable() && this.m_normalVideoSuccessPlacement.IsContentReady();
                }
                return false;
            }
        }

        // インタースティシャル再生可能フラグ.
        public virtual bool IsReadyInterstitial
        {
            get
            {
                if (this.m_interstitialSuccessPlacement != null)
                {
                    // Same two-step readiness check, applied to the interstitial success slot.
                    return this.m_interstitialSuccessPlacement.IsContentAvailable() && this.m_interstitialSuccessPlacement.IsContentReady();
                }
                return false;
            }
        }
        #endregion

        #region MonoBehaviourメソッド
        protected virtual void OnEnable()
        {
            // Subscribing here and unsubscribing in OnDisable keeps the handlers off the static
            // SDK events while the component is inactive.
            this.SetCallback();
        }

        protected virtual void OnDisable()
        {
            // When the component is destroyed, OnDisable also runs, and the flag in RemoveCallback
            // turns the second call into a no-op.
            this.RemoveCallback();
        }

        protected virtual void OnDestroy()
        {
            this.RemoveCallback();
        }
        #endregion

        #region 公開メソッド
        /// <summary>
        /// Tapjoy接続開始メソッド.<br />
        /// </summary>
        public virtual void StartConnect()
        {
            // 接続されていない場合のみ、接続を試みる.
            if (!this.IsConnected)
            {
                // The result arrives asynchronously through OnConnectSuccess or OnConnectFailure,
                // which SetCallback has to have hooked for it to be seen.
                Tapjoy.Connect();
            }
        }
        #endregion

        #region メンバー関数
        /// <summary>
        /// Callbackを設定する.<br />
        /// </summary>
        protected virtual void SetCallback()
        {
            //止まってるとき(エディタで止めてるとき)はコールバックを登録しない
            if (!Application.isPlaying)
                return;

            // Without this guard, each handler would be added to the multicast events again, and
            // every SDK event would run it once per subscription.
            if (this.m_setCallback)
                return;
            this.Log("SetCallback()");
            Tapjoy.OnConnectSuccess += this.OnConnectSuccess;
            Tapjoy.OnConnectFailure += this.OnConnectFailure;
            // The TJPlacement events are static, so events from every placement reach this
            // instance and are filtered afterwards by IsEquals.
            TJPlacement.OnRequestSuccess += this.OnRequestSuccess;
            TJPlacement.OnRequestFailure += this.OnRequestFailure;
            TJPlacement.OnContentReady += this.OnContentReady;
            TJPlacement.OnContentShow += this.OnContentShow;
            TJPlacement.OnContentDismiss += this.OnContentDismiss;
            TJPlacement.OnVideoStart += this.OnVideoStart;
            TJPlacement.OnVideoComplete += this.OnVideoComplete;
            TJPlacement.OnVideoError += this.OnVideoError;
            TJPlacement.OnRewardRequest += this.OnRewardRequest;
            TJPlacement.OnPurchaseRequest += this.OnPurchaseRequest;

            // The flag is set only after all twelve subscriptions, so RemoveCallback removes
            // exactly the set that was added.
            this.m_setCallback = true;
        }

        /// <summary>
        /// Callbackを解除する.<br />
        /// </summary>
        protected virtual void RemoveCallback()
        {
            //止まってるとき(エディタで止めてるとき)はコールバックを解除しない
            if (!Application.isPlaying)
                return;

            // Skips removal when nothing was added, which also makes repeated OnDisable and
            // OnDestroy calls harmless.
            if (!this.m_setCallback)
                return;
            this.Log("RemoveCallback()");
            Tapjoy.OnConnectSuccess -= this.OnConnectSuccess;
            Tapjoy.OnConnectFailure -= this.OnConnectFailure;
            TJPlacement.OnRequestSuccess -= this.OnRequestSuccess;
            TJPlacement.OnRequestFailure -= this.OnRequestFailure;
            TJPlacement.OnContentReady -= this.OnContentReady;
            TJPlacement.OnContentShow -= this.OnContentShow;
            TJPlacement.OnContentDismiss -= this.OnContentDismiss;
            TJPlacement.OnVideoStart -= this.OnVideoStart;
            TJPlacement.OnVideoComplete -= this.OnVideoComplete;
            TJPlacement.OnVideoError -= this.OnVideoError;
            TJPlacement.OnRewardRequest -= this.OnRewardRequest;
            TJPlacement.OnPurchaseRequest -= this.OnPurchaseRequest;

            // Clearing the flag allows the next OnEnable to subscribe again.
            this.m_setCallback = false;
        }

        /// <summary>
        /// 外部に通知する.<br />
        /// 外部への通知はここを通すこと.<br />
        /// </summary>
        /// <param name="handler">実行する外部処理.</param>
        protected virtual void DoNotification(TapjoyManager.OnNotificationHandler handler)
        {
            // Unset delegates are skipped, so callers assign only the notifications they need.
            if (handler != null)
            {
                handler();
            }
        }

        /// <summary>
        /// Placement同士の比較を行うメソッド.<br />
        /// </summary>
        /// <param name="source">比較対象A.</param>
        /// <param name="target">比較対象B.</param>
        /// <returns>同一：true, 異なる：false.</returns>
        protected virtual bool IsEquals(TJPlacement source, TJPlacement target)
        {
            // An empty slot is never equal to anything, so an incoming placement never matches a
            // slot that holds no request.
            if ((source == null) || (target == null))
            {
                return false;
            }
            // Placements are matched by name, not by reference. If two kinds were requested under
            // the same name, the first matching branch in each handler wins.
            return source.GetName().Equals(target.GetName());
        }
        #endregion

        #region Listener:Connection
        /// <summary>
        /// Tapjoy接続成功時のイベント処理.<br />
        /// </summary>
        protected virtual void OnConnectSuccess()
        {
            // Only logs here; connection state is read live from Tapjoy.IsConnected instead.
            this.Log("Connect Success");
        }

        /// <summary>
        /// Tapjoy接続失敗時のイベント処理.<br />
        /// </summary>
        protected virtual void OnConnectFailure()
        {
            this.Log("Connect Failure");
        }
        #endregion

        #region Listener:Placement
        /// <summary>
        /// プレースメントリクエスト成功時のイベント処理.<br />
        /// プレースメントの出し分けを行う.<br />
        /// </summary>
        /// <param name="placement">リクエストしたplacement変数.</param>
        protected virtual void OnRequestSuccess(TJPlacement placement)
        {
            this.Log("OnRequestSuccess:" + placement.GetName());
            // Availability is logged before branching because it alone decides whether this counts
            // as success or failure.
            this.Log("IsContentAvailable:" + placement.IsContentAvailable());
            if (placement.IsContentAvailable())
            {
                // リクエストが返却されている場合.
                // 出力をしてよいか？の問合せが返却されている場合.
                // 返却されている返却内容をチェックして、出し分けを行う.
                if (this.IsEquals(this.m_rewardedVideoRequestPlacement, placement))
                {
                    // Promotion to the success slot is what lets IsReadyRewardedVideo, and so
                    // ShowRewardedVideo, see the placement.
                    this.m_rewardedVideoSuccessPlacement = placement;
                    this.DoNotification(this.OnRewardedVideoRequestSuccess);
                }
                else if (this.IsEquals(this.m_normalVideoRequestPlacement, placement))
                {
                    this.m_normalVideoSuccessPlacement = placement;
                    this.DoNotification(this.OnNormalVideoRequestSuccess);
                }
                else if (this.IsEquals(this.m_interstitialRequestPlacement, placement))
                {
                    this.m_interstitialSuccessPlacement = placement;
                    this.DoNotification(this.OnInterstitialRequestSuccess);
                }
            }
            else
            {
                // リクエストに対して、返却が無かった場合.
                // 使用者側で何も返ってこなかった場合は、失敗として考えてくれとの事で.
                // ここは、動画Failureのイベントを使用者側に教えてあげる必要がある.
                if (this.IsEquals(this.m_rewardedVideoRequestPlacement, placement))
                {
                    // The slots are cleared before the failure delegate runs, so that handler can
                    // call RequestRewardedVideo again right away; that method refuses while the
                    // request slot is set.
                    this.DeleteRewardedVideoRequest();
                    this.DoNotification(this.OnRewardedVideoRequestFailure);
                }
                else if (this.IsEquals(this.m_normalVideoRequestPlacement, placement))
                {
                    // Same clear-then-notify order for the normal video, so its failure handler
                    // can request again.
                    this.DeleteNormalVideoRequest();
                    this.DoNotification(this.OnNormalVideoRequestFailure);
                }
                else if (this.IsEquals(this.m_interstitialRequestPlacement, placement))
                {
                    // Same clear-then-notify order for the interstitial.
                    this.DeleteInterstitialRequest();
                    this.DoNotification(this.OnInterstitialRequestFailure);
                }
            }
        }

        /// <summary>
        /// プレースメントリクエスト失敗時のイベント処理.<br />
        /// </summary>
        /// <param name="placement">リクエストしたplacement変数.</param>
        /// <param name="error">エラー情報.</param>
        protected virtual void OnRequestFailure(TJPlacement placement, string error)
        {
            this.Log("OnRequestFailure:" + placement.GetName());
            this.Log("error:" + error);
            // Uses the same routing as the no-content branch of OnRequestSuccess. A placement that
            // matches no request slot is only logged.
            if (this.IsEquals(this.m_rewardedVideoRequestPlacement, placement))
            {
                this.DeleteRewardedVideoRequest();
                this.DoNotification(this.OnRewardedVideoRequestFailure);
            }
            else if (this.IsEquals(this.m_normalVideoRequestPlacement, placement))
            {
                this.DeleteNormalVideoRequest();
                this.DoNotification(this.OnNormalVideoRequestFailure);
            }
            else if (this.IsEquals(this.m_interstitialRequestPlacement, placement))
            {
                this.DeleteInterstitialRequest();
                this.DoNotification(this.OnInterstitialRequestFailure);
            }
        }

        /// <summary>
        /// プレースメント表示可能時のイベント処理.<br />
        /// </summary>
        /// <param name="placement">リクエストしたplacement変数.</param>
        protected virtual void OnContentReady(TJPlacement placement)
        {
            // Only logs; readiness is checked through IsContentReady when a Show method runs.
            this.Log("OnContentReady:" + placement.GetName());
        }

        /// <summary>
        /// プレースメント表示開始のイベント処理.<br />
        /// 現場からの要望で、この処理は、外部に通知されるようにして、<br />
        /// 使う側で、実行できるようにしている.<br />
        /// </summary>
        /// <param name="placement">リクエストしたplacement変数.</param>
        protected virtual void OnContentShow(TJPlacement placement)
        {
            this.Log("OnContentShow:" + placement.GetName());
            // Show events are matched against the success slots, since only promoted placements
            // can be shown through the Show methods.
            if (this.IsEquals(this.m_rewardedVideoSuccessPlacement, placement))
            {
              this.DoNotification(this.OnRewardedVideoStart);
            }
            else if (this.IsEquals(this.m_normalVideoSuccessPlacement, placement))
            {
                this.DoNotification(this.OnNormalVideoStart);
            }
            else if (this.IsEquals(this.m_interstitialSuccessPlacement, placement))
            {
                this.DoNotification(this.OnInterstitialShow);
            }
        }

        /// <summary>
        /// プレースメント表示終了時のイベント処理.<br />
        /// </summary>
        /// <param name="placement">リクエストしたplacement変数.</param>
        protected virtual void OnContentDismiss(TJPlacement placement)
        {
            this.Log("OnContentDismiss:" + placement.GetName());

            // リワード動画の表示消せなくなる問題対応.
            if (this.IsEquals(this.m_rewardedVideoSuccessPlacement, placement))
            {
                // The rewarded slots stay set here. The timeout waits for OnVideoComplete,
                // OnRewardRequest or OnVideoError to stop it and clear them, and it clears them
                // itself if none of these arrives in time.
                this.DoNotification(this.OnRewardedVideoDismiss);
                // The handle is kept so StopDismissTimeout can cancel this exact coroutine.
                this.m_dismissTimeoutCoroutine = this.StartCoroutine(this.DismissTimeout());
            }
            else if (this.IsEquals(this.m_normalVideoSuccessPlacement, placement))
            {
                this.DoNotification(this.OnNormalVideoDismiss);
                // The dismiss handler runs before the clear, so it still sees NormalVideoPlacement
                // set; the slots are empty once it returns.
                this.DeleteNormalVideoRequest();
            }
            else if (this.IsEquals(this.m_interstitialSuccessPlacement, placement))
            {
                // The interstitial slots are cleared before both notifications, so either handler
                // can request the next interstitial at once.
                this.FinishPlacement(placement);
                this.DoNotification(this.OnInterstitialDismiss);
                this.DoNotification(this.OnInterstitialShowComplete);
            }
        }
        #endregion

        #region Listener:Video
        /// <summary>
        /// プレースメント動画再生開始時のイベント処理.<br />
        /// </summary>
        /// <param name="placement">リクエストしたplacement変数.</param>
        protected virtual void OnVideoStart(TJPlacement placement)
        {
            this.Log("OnVideoStart:" + placement.GetName());
            // リワード動画
            if (this.IsEquals(this.m_rewardedVideoSuccessPlacement, placement))
            {
                // The same delegate is also raised from OnContentShow for this placement.
                this.DoNotification(this.OnRewardedVideoStart); //広告の再生が始まったので開始通知を返す
            }
            // 通常動画
            else if (this.IsEquals(this.m_normalVideoSuccessPlacement, placement))
            {
                this.DoNotification(this.OnNormalVideoStart);
            }
            else if (this.IsEquals(this.m_interstitialSuccessPlacement, placement))
            {
                this.DoNotification(this.OnInterstitialShow);
            }
        }

        /// <summary>
        /// プレースメント動画再生完了時のイベント処理.<br />
        /// 途中まで再生の場合は、呼ばれないはず.<br />
        /// </summary>
        /// <param name="placement">リクエストしたplacement変数.</param>
        protected virtual void OnVideoComplete(TJPlacement placement)
        {
            this.Log("OnVideoComplete");
            if (this.IsEquals(this.m_rewardedVideoSuccessPlacement, placement))
            {
                // Stopping the timeout first keeps OnRewardedVideoDismissTimeout from firing after
                // a completed video.
                this.StopDismissTimeout();
                this.DoNotification(this.OnRewardedVideoPlayComplete); //通知を返す
                // The rewarded slots are cleared only after the completion handler has run, so
                // that handler still sees them.
                this.FinishPlacement(placement);
            }
            else if (this.IsEquals(this.m_normalVideoSuccessPlacement, placement))
            {
                this.DoNotification(this.OnNormalVideoPlayComplete);
                this.FinishPlacement(placement);
            }            
        }

        /// <summary>
        /// プレースメント動画再生失敗時のイベント処理.<br />
        /// </summary>
        /// <param name="placement">リクエストしたplacement変数.</param>
        /// <param name="errorMessage">エラー情報.</param>
        protected virtual void OnVideoError(TJPlacement placement, string errorMessage)
        {
            this.Log("OnError:" + placement.GetName());
            this.Log("errorMessage:" + errorMessage);
            if (this.IsEquals(this.m_rewardedVideoSuccessPlacement, placement))
            {
                // An error also ends the wait for dismissal, so the timeout is cancelled before
                // the failure is reported.
                this.StopDismissTimeout();
                this.DoNotification(this.OnRewardedVideoPlayFailure);
            }
            else if (this.IsEquals(this.m_normalVideoSuccessPlacement, placement))
            {
                this.DoNotification(this.OnNormalVideoPlayFailure);
            }
            // Runs for every errored placement, matched or not. FinishPlacement clears only the
            // rewarded or interstitial slots that match.
            this.FinishPlacement(placement);
        }

        /// <summary>
        /// 動画が正常に見れたら呼ばれる.<br />
        /// 本当のリワード処理側はこちらの情報を取得するように.<br />
        /// note:Swift版→アクションリクエストを受けたら、必ずコールバックを<br />
        /// 　　 返せる処理にしないといけない為、以下の両方を登録.<br />
        /// </summary>
        /// <param name="placement">リクエストしたplacement変数.</param>
        /// <param name="actionRequest">アクションリクエスト.</param>
        /// <param name="itemId">リワードを付与する実アイテムのid.</param>
        /// <param name="quantity">リワードを付与する実アイテムの個数.</param>
        protected virtual void OnRewardRequest(TJPlacement placement, TJActionRequest actionRequest, string itemId, int quantity)
        {
            this.Log("OnRewardRequest:" + placement.GetName());
            this.Log("Request:" + actionRequest.requestID + ":" + actionRequest.token);
            this.Log("ItemID:" + itemId + ", Quantity:" + quantity);
            // A reward ends the wait for dismissal, so the timeout is cancelled before the reward
            // is handed out.
            this.StopDismissTimeout();

            // リワード処理内容を外部に知らせる.
            if (this.OnRewardedVideoRewardRequest != null)
            {
                // Raised directly rather than through DoNotification, because this delegate takes
                // itemId and quantity.
                this.OnRewardedVideoRewardRequest(itemId, quantity);
            }

            // The rewarded slots are cleared after the reward delegate has returned.
            this.FinishPlacement(placement);
        }

        /// <summary>
        /// 購入リクエストを受け取った時に呼ばれる.<br />
        /// </summary>
        /// <param name="placement">リクエストしたplacement変数.</param>
        /// <param name="actionRequest">アクションリクエスト.</param>
        /// <param name="productId">購入可能な商品のID.</param>
        protected virtual void OnPurchaseRequest(TJPlacement placement, TJActionRequest actionRequest, string productId)
        {
            this.Log("OnPurchaseRequest:" + placement.GetName());
            this.Log("Request:" + actionRequest.requestID + ":" + actionRequest.token);
            this.Log("ProductID:" + productId);
            // There is no purchase delegate, so the request is only logged and its placement
            // finished.
            this.FinishPlacement(placement);
        }

        /// <summary>
        /// Placementの終了・解放を行う.<br />
        /// </summary>
        /// <param name="placement">リクエストしたplacement変数.</param>
        protected virtual void FinishPlacement(TJPlacement placement)
        {
            this.Log("FinishPlacement:" + placement.GetName());
            // The placement passed in may sit in either slot of a kind, so both slots are
            // compared. A placement matching neither the rewarded nor the interstitial slots is
            // only logged.
            if (this.IsEquals(this.m_rewardedVideoRequestPlacement, placement) || this.IsEquals(this.m_rewardedVideoSuccessPlacement, placement))
            {
                this.DeleteRewardedVideoRequest();
            }
            else if (this.IsEquals(this.m_interstitialRequestPlacement, placement) || this.IsEquals(this.m_interstitialSuccessPlacement, placement))
            {
                this.DeleteInterstitialRequest();
            }
        }
        #endregion

        /// <summary>
        /// リワード広告のリクエスト.<br />
        /// </summary>
        /// <param name="placementName">リクエストするplacementの名前.</param>
        /// <returns>リクエスト受付：true, 重複：false.</returns>
        public virtual bool RequestRewardedVideo(string placementName)
        {
            this.Log("RequestRewardedVideo:" + placementName);
            // 接続されてなかったら、リクエストしない.
            if (!this.IsConnected)
            {
                // Refused before any slot is touched, so the call can simply be repeated after
                // connecting.
                this.Log("Not Connected");
                return false;
            }
            // リクエスト済みの場合は、リクエストしないようにする.
            // この辺りは、リワード動画と通常動画で挙動が異なる可能性あり.
            // 実アプリケーション側から、フレームワークを使う場合に、
            // どういった順番で処理を呼ぶかによって変わるので、まだ分からない.
            if (this.m_rewardedVideoRequestPlacement == null)
            {
                // An empty name is rejected without filling the slot, so a later call with a valid
                // name can still request.
                if (String.IsNullOrEmpty(placementName))
                {
                    return false;
                }
                // The slot is filled before RequestContent, so the asynchronous OnRequestSuccess
                // or OnRequestFailure can match this placement by name.
                this.m_rewardedVideoRequestPlacement = TJPlacement.CreatePlacement(placementName);
                this.m_rewardedVideoRequestPlacement.RequestContent();
                // True means only that the request was sent; its outcome arrives later through the
                // rewarded request delegates.
                return true;
            }
            // Returns false while a request is pending or promoted. DeleteRewardedVideoRequest, or
            // an event that finishes the placement, has to clear it first.
            return false;
        }

        /// <summary>
        /// リワードリクエストの解放.<br />
        /// </summary>
        /// <returns>リクエスト有り：true, リクエスト無し：false.</returns>
        public virtual bool DeleteRewardedVideoRequest()
        {
            this.Log("DeleteRewardedVideoRequest");
            // Reports whether a request slot existed before clearing; the success slot alone does
            // not count.
            bool havePlacement = (this.m_rewardedVideoRequestPlacement != null);
            this.m_rewardedVideoRequestPlacement = null;
            this.m_rewardedVideoSuccessPlacement = null;
            // This static SDK call takes no placement, so it dismisses any shown content whatever
            // kind it belongs to.
            TJPlacement.DismissContent();
            return havePlacement;
        }

        /// <summary>
        /// リワード動画の表示許可リクエスト.<br />
        /// </summary>
        /// <param name="dismissTimeout">動画閉じれなくなる暫定タイムアウト時間 0秒は、あり得ない値なので、即座に呼ばれるようにしています。</param>
        /// <returns>表示リクエスト受付：true, 表示できない：false.</returns>
        public virtual bool ShowRewardedVideo(float dismissTimeout = 6.0f)
        {
            this.Log("ShowReqardedVideo:Timeout = " + dismissTimeout);
            // A negative timeout is clamped, so -3 becomes 0, which DismissTimeout treats as
            // firing without waiting.
            if (dismissTimeout < 0)
            {
                dismissTimeout = 0;
            }
            // Stored for the coroutine that OnContentDismiss starts later, because the timeout
            // runs from dismissal, not from showing.
            this.m_dismissTimeout = dismissTimeout;
            // 表示前に消しておく.
            this.m_dismissTimeoutCoroutine = null;
            // Only a promoted, ready placement is shown. False means nothing started and no show
            // delegate will fire.
            if (this.IsReadyRewardedVideo)
            {
                this.m_rewardedVideoSuccessPlacement.ShowContent();
                return true;
            }
            return false;
        }

        /// <summary>
        /// コンテンツが表示されても、Dismissが呼ばれない場合の暫定対応のコルーチン.<br />
        /// </summary>
        /// <returns>Coroutine</returns>
        protected virtual IEnumerator DismissTimeout()
        {
            // 以下の条件の場合は、m_dismissTimeout秒間待って、OnDismissが呼ばれなかった場合呼ぶ.
            // 非アクティブになったタイミングで、コルーチンが破壊されて、DismissTimeoutが呼ばれない問題を暫定対応中.
            // TJPlacement.OnContentDismissが呼ばれない問題を対応中.
            if (this.m_dismissTimeout > 0)
            {
              // A positive timeout, such as the default 6 seconds, waits that long after
              // dismissal. With 0 there is no yield, so the body runs at once inside
              // StartCoroutine.
              yield return new WaitForSeconds(this.m_dismissTimeout);           
            }
            this.Log("DismissTimeout");
            // Reached only when no completion, reward or error event stopped the coroutine first,
            // and no reward result comes with it.
            this.DoNotification(this.OnRewardedVideoDismissTimeout);
            // Clearing the rewarded slots allows a new rewarded request.
            this.DeleteRewardedVideoRequest();
        }

        /// <summary>
        /// 動画が完了したが、動画が閉じれなくなる問題用の暫定対応対応コルーチン.<br />
        /// </summary>
        protected virtual void StopDismissTimeout()
        {
            if (this.m_dismissTimeoutCoroutine != null)
            {
                // With no held coroutine only the field is reset, so the completion, reward and
                // error paths can all call this unconditionally.
                this.StopCoroutine(this.m_dismissTimeoutCoroutine);
            }
            this.m_dismissTimeoutCoroutine = null;
        }

        /// <summary>
        /// 通常動画のリクエスト.<br />
        /// </summary>
        /// <param name="placementName">リクエストするplacementの名前.</param>
        /// <returns>リクエスト受付：true, 重複：false.</returns>
        public virtual bool RequestNormalVideo(string placementName)
        {
            // Follows the same rules as RequestRewardedVideo: it refuses when disconnected, when a
            // request is already held, or when the name is empty.
            this.Log("RequestNormalVideo:" + placementName);

            // 接続されてなかったら、リクエストしない.
            if (!this.IsConnected)
            {
                this.Log("Not Connected");
                return false;
            }

            // リクエスト済みの場合は、リクエストしないようにする.
            // この辺りは、リワード動画と通常動画で挙動が異なる可能性あり.
            // 実アプリケーション側から、フレームワークを使う場合に、
            // どういった順番で処理を呼ぶかによって変わるので、まだ分からない.
            if (this.m_normalVideoRequestPlacement == null)
            {
                if (String.IsNullOrEmpty(placementName))
                {
                    return false;
                }
                // The slot is filled before requesting so the asynchronous request events can
                // match it by name.
                this.m_normalVideoRequestPlacement = TJPlacement.CreatePlacement(placementName);
                this.m_normalVideoRequestPlacement.RequestContent();
                return true;
            }
            // Returns false while a normal video request is held; the slots are cleared on dismiss
            // or request failure.
            return false;
        }

        /// <summary>
        /// 通常動画の表示許可リクエスト.<br />
        /// </summary>
        /// <returns>表示リクエスト受付：true, 表示できない：false.</returns>
        public virtual bool ShowNormalVideo()
        {
            this.Log("ShowNormalVideo");
            // Normal videos have no timeout; their slots are cleared when OnContentDismiss
            // arrives.
            if (this.IsReadyNormalVideo)
            {
                this.m_normalVideoSuccessPlacement.ShowContent();
                return true;
            }
            return false;
        }

        /// <summary>
        /// 通常動画の表示許可リクエストの解除.<br />
        /// </summary>
        /// <returns>有り：true, 無し：false</returns>
        public virtual bool DeleteNormalVideoRequest()
        {
            this.Log("DeleteVideoRequest");
            // Counts only the request slot, in the same way as DeleteRewardedVideoRequest.
            bool havePlacement = (this.m_normalVideoRequestPlacement != null);
            this.m_normalVideoRequestPlacement = null;
            this.m_normalVideoSuccessPlacement = null;
            // Uses the same static dismissal as the other Delete methods, affecting whatever
            // content is shown.
            TJPlacement.DismissContent();
            return havePlacement;
        }

        /// <summary>
        /// インタースティシャルの表示許可リクエスト.<br />
        /// </summary>
        /// <param name="placementName">リクエストするplacementの名前.</param>
        /// <returns>リクエスト受付：true, 重複：false.</returns>
        public virtual bool RequestInterstitial(string placementName)
        {
            // Follows the same rules as RequestRewardedVideo, applied to the interstitial slots.
            this.Log("RequestInterstitial:" + placementName);

            // 接続されてなかったら、リクエストしない.
            if (!this.IsConnected)
            {
                this.Log("Not Connected");
                return false;
            }

            // リクエスト済みの場合は、リクエストしないようにする.
            // この辺りは、リワード動画と通常動画で挙動が異なる可能性あり.
            // 実アプリケーション側から、フレームワークを使う場合に、
            // どういった順番で処理を呼ぶかによって変わるので、まだ分からない.
            if (this.m_interstitialRequestPlacement == null)
            {
                if (String.IsNullOrEmpty(placementName))
                {
                    return false;
                }
                // The slot is filled before requesting so OnRequestSuccess can promote this
                // placement by name.
                this.m_interstitialRequestPlacement = TJPlacement.CreatePlacement(placementName);
                this.m_interstitialRequestPlacement.RequestContent();
                return true;
            }
            // Returns false while an interstitial request is held; dismiss or failure events clear
            // it.
            return false;
        }

        /// <summary>
        /// インタースティシャルの表示許可リクエストの解除.<br />
        /// </summary>
        /// <returns>有り：true, 無し：false</returns>
        public virtual bool DeleteInterstitialRequest()
        {
            this.Log("DeleteInterstitialRequest");
            // Counts only the request slot, as the other Delete methods do.
            bool havePlacement = (this.m_interstitialRequestPlacement != null);
            this.m_interstitialRequestPlacement = null;
            this.m_interstitialSuccessPlacement = null;
            TJPlacement.DismissContent();
            return havePlacement;
        }

        /// <summary>
        /// インタースティシャルの表示許可リクエスト.<br />
        /// </summary>
        /// <returns>表示リクエスト受付：true, 表示できない：false.</returns>
        public virtual bool ShowInterstitial()
        {
            this.Log("ShowInterstitial");
            // Shows only a promoted, ready placement; its dismissal later clears both slots
            // through FinishPlacement.
            if (this.IsReadyInterstitial)
            {
                this.m_interstitialSuccessPlacement.ShowContent();
                return true;
            }
            return false;
        }

        /// <summary>
        /// 全てのPlacementを消す.<br />
        /// </summary>
        public virtual void DismissContent()
        {
            this.Log("DismissContent");
            // Each Delete call below repeats this static dismissal. Together they empty all six
            // slots, so every kind can be requested again.
            TJPlacement.DismissContent();
            this.DeleteRewardedVideoRequest();
            this.DeleteNormalVideoRequest();
            this.DeleteInterstitialRequest();
        }

        /// <summary>
        /// ユーザーアクションのトラッキングメソッド.<br />
        /// </summary>
        /// <param name="name">任意の名前.</param>
        /// <param name="value">数値情報.</param>
        [UnityEngine.Scripting.Preserve]
        public void TrackEvent(string name, long value = 0)
        {
            // The Preserve attribute keeps these wrappers from being removed by Unity's code
            // stripping when nothing in the project calls them.
            this.Log(String.Format("TrackEvent:{0}, {1}", name, value));
            // Arguments are passed straight to the SDK; only the log line is added.
            Tapjoy.TrackEvent(name, value);
        }

        /// <summary>
        /// ユーザーアクションのトラッキングメソッド.<br />
        /// </summary>
        /// <param name="category">カテゴリ名.</param>
        /// <param name="name">任意の名前.</param>
        /// <param name="value">数値情報.</param>
        [UnityEngine.Scripting.Preserve]
        public void TrackEvent(string category, string name, long value)
        {
            // Category overload: it logs the three arguments and forwards them unchanged.
            this.Log(String.Format("TrackEvent:{0}, {1}, {2}", category, name, value));
            Tapjoy.TrackEvent(category, name, value);
        }

        /// <summary>
        /// ユーザーアクションのトラッキングメソッド.<br />
        /// </summary>
        /// <param name="category">カテゴリ名.</param>
        /// <param name="name">任意の名前.</param>
        /// <param name="parameter1">文字列情報1.</param>
        /// <param name="parameter2">文字列情報2.</param>
        /// <param name="value">数値情報.</param>
        [UnityEngine.Scripting.Preserve]
        public void TrackEvent(string category, string name, string parameter1, string parameter2 = null, long value = 0)
        {
            // An omitted parameter2 reaches the SDK as null and shows as an empty slot in the log
            // line.
            this.Log(String.Format("TrackEvent:{0}, {1}, {2}, {3}, {4}", category, name, parameter1, parameter2, value));
            Tapjoy.TrackEvent(category, name, parameter1, parameter2, value);
        }

        /// <summary>
        /// ユーザーアクションのトラッキングメソッド.<br />
        /// </summary>
        /// <param name="category">カテゴリ名.</param>
        /// <param name="name">任意の名前.</param>
        /// <param name="parameter1">文字列情報1.</param>
        /// <param name="parameter2">文字列情報2.</param>
        /// <param name="value1Name">valueの名前.</param>
        /// <param name="value1">数値情報.</param>
        /// <param name="value2Name">value2の名前.</param>
        /// <param name="value2">数値情報.</param>
        /// <param name="value3Name">value3の名前.</param>
        /// <param name="value3">数値情報.</param>
        [UnityEngine.Scripting.Preserve]
        public void TrackEvent(string category, string name, string parameter1, string parameter2, string value1Name, long value1, string value2Name = null, long value2 = 0, string value3Name = null, long value3 = 0)
        {
            this.Log(String.Format("TrackEvent:{0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9}", category, name, parameter1, parameter2, value1Name, value1, value2Name, value2, value3Name, value3));
            // Unset value names go through as null, with a value of 0, exactly as given.
            Tapjoy.TrackEvent(category, name, parameter1, parameter2, value1Name, value1, value2Name, value2, value3Name, value3);
        }

        /// <summary>
        /// 購入トラッキングメソッド.<br />
        /// </summary>
        /// <param name="productId">プロダクトID.</param>
        /// <param name="currencyCode">通過コード.</param>
        /// <param name="productPrice">商品価格.</param>
        /// <param name="campaignId">キャンペーンID.</param>
        [UnityEngine.Scripting.Preserve]
        public void TrackPurchase(string productId, string currencyCode, double productPrice, string campaignId = null)
        {
            this.Log(String.Format("TrackPurchase:{0}, {1}, {2}, {3}", productId, currencyCode, productPrice, campaignId));
            // A campaignId left out is passed on as null.
            Tapjoy.TrackPurchase(productId, currencyCode, productPrice, campaignId);
        }

        /// <summary>
        /// iOS購入トラッキングメソッド.<br />
        /// </summary>
        /// <param name="productId">プロダクトID.</param>
        /// <param name="currencyCode">通過コード.</param>
        /// <param name="productPrice">商品価格.</param>
        /// <param name="transactionId">トランザクションID.</param>
        /// <param name="campaignId">キャンペーンID.</param>
        [UnityEngine.Scripting.Preserve]
        public void TrackPurchaseInAppleAppStore(string productId, string currencyCode, double productPrice, string transactionId, string campaignId = null)
        {
            this.Log(String.Format("TrackPurchaseInAppleAppStore:\n  {0}, {1}, {2}, {3}, {4}", productId, currencyCode, productPrice, transactionId, campaignId));
            // The store-specific purchase call is forwarded as is; only the log format adds a line
            // break.
            Tapjoy.TrackPurchaseInAppleAppStore(productId, currencyCode, productPrice, transactionId, campaignId);
        }

        /// <summary>
        /// Android購入トラッキングメソッド.<br />
        /// </summary>
        /// <param name="skuDetails">SKU詳細.</param>
        /// <param name="purchaseData">購入データ.</param>
        /// <param name="dataSignature">データ署名.</param>
        /// <param name="campaignId">キャンペーンID.</param>
        [UnityEngine.Scripting.Preserve]
        public void TrackPurchaseInGooglePlayStore(string skuDetails, string purchaseData, string dataSignature, string campaignId = null)
        {
            this.Log(String.Format("TrackPurchaseInGooglePlayStore:\n  {0}, {1}, {2}, {3}", skuDetails, purchaseData, dataSignature, campaignId));
            // Forwarded unchanged, with the same logging pattern as the App Store variant.
            Tapjoy.TrackPurchaseInGooglePlayStore(skuDetails, purchaseData, dataSignature, campaignId);
        }

        /// <summary>
        /// ログ出力する.<br />
        /// Append:false.
        /// </summary>
        /// <param name="message">ログ内容.</param>
        protected void Log(string message)
        {
            // Every message gets the prefix before it is stored, so the history and the console
            // output both carry it.
            message = this.m_logPrefix + message;
            // Always starts a new history entry; the append mode of LogManager.Add is not used
            // here.
            this.m_logManager.Add(message, true);
            this.OutputLog();
        }

        /// <summary>
        /// ログ出力する.<br />
        /// </summary>
        /// <param name="message">ログ内容.</param>
        /// <param name="color">文字色.</param>
        protected void Log(string message, LogManager.TextColor color)
        {
            message = this.m_logPrefix + message;
            // The prefix ends up inside the color tag, because Add wraps the message after it has
            // been prefixed.
            this.m_logManager.Add(message, color, true);
            this.OutputLog();
        }

        /// <summary>
        /// ログ出力する.<br />
        /// </summary>
        protected void OutputLog()
        {
            if (this.OutputConsoleLog)
            {
                // Prints LastLog, which Add has just set to the stored text, so colored messages
                // reach the console with their rich-text tags.
                UnityEngine.Debug.Log(this.m_logManager.LastLog);
            }
        }
    }
}
