/*
 * Base for the stage nodes on the star chart. Assigning StageData always calls UpdateView, which
 * subclasses override and chain to base for the purchase mark. Each node owns at most one friend
 * icon set, created on the first added icon and placed at a local offset that is turned into world
 * space. Clicks go through OnSelectStage, which uses the scene manager's isOpenStageSelectPopup
 * flag to allow one popup at a time and routes to the stage popup or to the stamina shortage and
 * video-ad popups.
 */
using UnityEngine;
using System.Collections;

namespace Obnedor
{

    public abstract class StageSphereBase : MonoBehaviour
    {
        /// <summary>
        /// ステージデータ
        /// </summary>
        protected StageDataColumn stageData;

        /// <summary>
        /// パーチェス済みマーク
        /// </summary>
        [SerializeField]
        protected GameObject purchaseMark;
        
        /// <summary>
        /// フレンドアイコンセット
        /// </summary>
        protected AvatarSpriteSet friendIconSet;

        /// <summary>
        /// フレンドアイコンの位置
        /// </summary>
        protected Vector3 friendIconPosition = Vector3.zero;
        
        protected StageSelectVer2SceneManager sceneManager
        {
            get
            {
                // Both lazy getters retry the lookup on each access until it finds something.
                if (_sceneManager == null)
                {
                    _sceneManager = ShanghaiTools.FindObject<StageSelectVer2SceneManager>();
                }

                return _sceneManager;
            }
        }
        private StageSelectVer2SceneManager _sceneManager; 

        protected AdManager admanager
        {
            get
            {
                if (_admanager == null)
                {
                    _admanager = CommonManager.GetInstance().GetOptionManager<AdManager>();
                }
                return _admanager;
            }
        }

        private AdManager _admanager;


        /// <summary>
        /// Sets the friend icon position.
        /// </summary>
        /// <param name="iconPos">Icon position.</param>
        public void SetFriendIconPosition(Vector3 iconPos)
        {
            // Needs StageData set. Boss stages push icons out by 1.5; e.g. (0.2, 0.1, 0) becomes
            // (0.3, 0.15, 0).
            bool isBoss = StageDataUtil.IsBossStage(StageData.StageNum);
            if (isBoss)
            {
                iconPos *= 1.5f;
            }
            
            friendIconPosition.Set(iconPos.x, iconPos.y, iconPos.z); 
            UpdateFriendIconPosition();
        }

        /// <summary>
        /// Gets the friend icon position.
        /// </summary>
        /// <returns>The friend icon position.</returns>
        public Vector3 GetFriendIconPosition()
        {
            return friendIconPosition;
        }

        /// <summary>
        /// Adds the icon.
        /// </summary>
        /// <param name="iconData">Icon data.</param>
        /// <param name="parent">Parent.</param>
        public void AddFriendIcon(AvatarItemData iconData, GameObject parent)
        {
            // Both overloads share one icon set per sphere and restart its animation after each
            // addition.
            if (friendIconSet == null)
            {
                friendIconSet = AvatarSpriteManager.CreateFriendIconSet(parent);
            }

            friendIconSet.AddIcon(iconData);
            friendIconSet.SetStageSphere(this.gameObject);
            UpdateFriendIconPosition();

            friendIconSet.StartIconAnimation();
        }

        public void AddFriendIcon(FriendList.FriendUserData userData, GameObject parent)
        {
            if (friendIconSet == null)
            {
                friendIconSet = AvatarSpriteManager.CreateFriendIconSet(parent);
            }

            friendIconSet.AddIcon(userData);
            friendIconSet.SetStageSphere(this.gameObject);
            UpdateFriendIconPosition();

            friendIconSet.StartIconAnimation();
        }

        /// <summary>
        /// フレンドアイコンの場所更新
        /// </summary>
        public void UpdateFriendIconPosition()
        {
            if (friendIconSet == null)
            {
                return;
            }

            // Applies this sphere's transform to the offset, so the icons follow the sphere.
            friendIconSet.gpos = this.transform.TransformPoint(this.friendIconPosition);
            friendIconSet.UpdateArrowPosition();
        }

        /// <summary>
        /// ステージデータの設定
        /// </summary>
        public StageDataColumn StageData
        {
            get
            {
                return stageData;
            }
            set
            {
                // Every assignment refreshes, including null; overrides that read the data check
                // for null first.
                stageData = value;
                UpdateView();
            }
        }

        protected virtual void UpdateView()
        {
            SetPurchaseMark();
        }

        /// <summary>
        /// 購入済みかをチェック
        /// </summary>
        void SetPurchaseMark()
        {
            if (this.StageData != null)
            {
                // Only ever shows the mark; a later unpurchased value does not hide it.
                if (this.StageData.purchased == 1)
                {
                    purchaseMark.SetActive(true);
                }
            }
        }        

        protected virtual void OnClick()
        {
            var map = NGUITools.FindInParents<StageSelectMap>(this.gameObject);
            // Clicks are ignored while the map fades or before the scene finishes initializing.
            if (!map.IsFade && sceneManager.isInitFinish)
            {
                OnSelectStage();
            }
        }


        public void OnSelectStage()
        {
            // This local lookup hides the cached sceneManager property.
            var sceneManager = ShanghaiTools.FindObject<StageSelectVer2SceneManager>();

            if(sceneManager.isOpenStageSelectPopup)
            {
                return;
            }

            // Set before either popup opens, so further taps return early until a close callback
            // clears it.
            sceneManager.isOpenStageSelectPopup = true;

            // スタミナ不足の場合はスタミナ不足ポップアップを開く
            // 購入済み・スタミナ十分・動画広告視聴済みならステージ選択ポップアップを開く
            if (this.StageData.purchased == 0 && !UserDataUtil.IsSufficientStamina(1) && !admanager.GetFlg("normalEmptyStamina"))
            {
                OpenShortageStaminaPopup();
            }
            else
            {
                StartCoroutine(OpenStageSelectPopup());
            }

        }

        IEnumerator OpenStageSelectPopup()
        {
            // The loading display goes on and the popup is built after a 0.03 s wait.
            sceneManager.EnableLoadingDisplay(true);
            yield return new WaitForSeconds(0.03f);

            CommonManager commonManager = CommonManager.GetInstance();
            DataManager dataManager = commonManager.GetOptionManager<DataManager>();

            var popup = PopupUtil.CreatePopup<NormalStageSelectPopup>();
            popup.IsPurchased = this.StageData.purchased == 1;
            // A full close also clears the ad flag; the left-button close only releases the popup
            // lock.
            popup.OnCloseFinish = () =>
            {
                admanager.SetFlg(false);
                sceneManager.isOpenStageSelectPopup = false;
            };
            popup.OnLeftButtonCloseFinish = () =>
            {
                sceneManager.isOpenStageSelectPopup = false;
            };
            var setData = this.StageData;
            
            // An uncleared boss stage shows the current first boss data when there is any; a
            // cleared boss stage shows a clone switched to normal mode, leaving the original
            // unchanged.
            if (!this.StageData.isCleared)
            {
                if (StageDataUtil.IsBossStage(this.StageData.StageNum))
                {
                    StageDataColumn boss = dataManager.stageDataManager.GetCurrentFirstBossStageData(this.StageData.StageNum);
                    if (boss != null)
                    {
                        setData = boss;
                    }
                }
            }
            else
            {
                if (StageDataUtil.IsBossStage(this.StageData.StageNum))
                {
                    setData = this.StageData.Clone() as StageDataColumn;
                    setData.Mode = (int)STAGE_MODE.NORMAL_MODE;
                }
            }

            popup.StageDataColumn = setData;
        }

        void OpenShortageStaminaPopup()
        {
            ShanghaiStatus shanghaiStatus = UserDataUtil.GetShanghaiStatus();

            var popup = PopupUtil.CreatePopup<ShortageStaminaPopup>();
            popup.ShanghaiStatus = shanghaiStatus;
            // Recovering stamina opens the stage popup and refreshes both this popup and the
            // status bar.
            popup.OnLeftButtonCloseFinish = () =>
            {
                StartCoroutine(OpenStageSelectPopup());
                popup.UpdateView();

                //スタミナの状態をチェック
                StageSelectVer2SceneManager sceneManager = ShanghaiTools.FindObject<StageSelectVer2SceneManager>();
                sceneManager.UpdateStatusView();
            };
            popup.Init(true, "stageSelect");
            // 動画広告再生
            popup.OnAdVideoClick = () =>
            {
                popup.OnClose();
                var adpopup = PopupUtil.CreatePopup<AdVideoRecoverStaminaPopup>();
                adpopup.OnCloseFinish = () =>
                {
                    OpenShortageStaminaPopup();
                };
                adpopup.OnLeftButtonCloseFinish = () =>
                {
                    admanager.onWatchAdVideoSuccess = () =>
                    {
                        OnSelectStage();
                    };
                    // A failed video clears the flag, resets the ad timer and returns to the
                    // shortage popup.
                    admanager.onWatchAdVideoFailure = () =>
                    {
                        admanager.SetFlg(false);
                        admanager.ResetMainTimer();
                        OpenShortageStaminaPopup();
                    };
                    //動画広告スキップ済みのフラグをセット
                    admanager.SetFlg("normalEmptyStamina");
                    admanager.StartAdVideoWatch();
                };

            };
            popup.OnCloseFinish = null;
        }

    }

}
