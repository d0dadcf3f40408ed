/*
 * Status bar of the stage-select screen: area name in the label chosen by language, level,
 * crystals, stamina, crystal pieces and an area-clear arrow. Start wires the three plus buttons to
 * the shop, stamina recovery and crystal trade popups, each ignored until the scene reports its
 * initialization finished. UpdateView refills every part from the saved status and is called again
 * when the shop or stamina popup closes.
 */
using UnityEngine;
using ShanghaiLib;

namespace Obnedor
{
    public class StageSelectStatusView : MonoBehaviour
    {
        [SerializeField]
        private AreaNameView areaNameViewJp;

        [SerializeField]
        private AreaNameView areaNameViewUs;
        
        [SerializeField]
        private LevelView2 levelView;

        [SerializeField]
        private StaminaView staminaView;

        [SerializeField]
        private CrystalView crystalView;

        [SerializeField]
        private CrystalPieceView crystalPieceView;

        [SerializeField]
        private GameObject areaArrow;
        
        /// <summary>
        /// Looked up once in Start; if none is found the taps are never blocked.
        /// </summary>
        private StageSelectVer2SceneManager stageSelectScene;
        
        private void Start()
        {
            //Scene
            stageSelectScene = ShanghaiTools.FindObject<StageSelectVer2SceneManager>();
            
            // AreaName
            AreaNameView targetAreaNameView = LanguageUtil.ChoseByLanguage(areaNameViewJp, areaNameViewUs);
            
            // Only the Japanese view is ever hidden here; when it is the one chosen, the other
            // view's state is left alone.
            if (targetAreaNameView != areaNameViewJp)
            {
                areaNameViewJp.gameObject.SetActive(false);
            }
            
            targetAreaNameView.gameObject.SetActive(true);

            //CrystalButtonSetting
            crystalView.OnClickPlusButtonEvent = () =>
            {
                // 画面遷移が完了するまではタップ出来ないようにする
                if (stageSelectScene != null && !stageSelectScene.isInitFinish)
                {
                    return;
                }

                OpenShopPopup();
            };

            //StaminaButtonSetting
            staminaView.OnClickPlusButtonEvent = () =>
              {
                  // 画面遷移が完了するまではタップ出来ないようにする
                  if (stageSelectScene != null && !stageSelectScene.isInitFinish)
                  {
                      return;
                  }

                  OpenRecoverStaminaPopup();
              };

            //CrystalPieceButtonSetting
            crystalPieceView.OnClickPlusButtonEvent = () =>
            {
                // 画面遷移が完了するまではタップ出来ないようにする
                if (stageSelectScene != null && !stageSelectScene.isInitFinish)
                {
                    return;
                }

                PopupUtil.CreatePopup<TradeCrystalPopup>();
            };

        }

        /// <summary>
        /// 表示を更新
        /// </summary>
        public void UpdateView()
        {
            DataManager dataManager = UserDataUtil.GetDataManager();
            ShanghaiStatus shanghaiStatus = dataManager.ShStatus;

            //エリア
            AreaNameView targetAreaNameView = LanguageUtil.ChoseByLanguage(areaNameViewJp, areaNameViewUs);
            if (targetAreaNameView != areaNameViewJp)
            {
                areaNameViewJp.gameObject.SetActive(false);
            }
            // Shows the hard-mode area or the normal area depending on the current mode.
            targetAreaNameView.SelectArea = CommonManager.GetInstance().IsHard ? shanghaiStatus.CurrentAreaHard : shanghaiStatus.CurrentArea;
            

            //Level
            levelView.Init();
            levelView.SetLevelPoint(shanghaiStatus.LevelPoint);
            levelView.SkipAnim(-1);

            //Crystal
            crystalView.CrystalCount = shanghaiStatus.CrystalCnt;

            //Stamina
            staminaView.UpdateView();

            //CrystalPiece
            crystalPieceView.CrystalPieceCount = shanghaiStatus.CrystalPieceCnt;

            //AreaArrow
            if (shanghaiStatus.AreaClearFlg)
            {
                areaArrow.SetActive(true);
            }
        }

        /// <summary>
        /// スタミナ回復ポップアップを開く
        /// </summary>
        void OpenRecoverStaminaPopup()
        {
            ShanghaiStatus shanghaiStatus = UserDataUtil.GetShanghaiStatus();
            var popup = PopupUtil.CreatePopup<RecoverStaminaPopup>();
            popup.ShanghaiStatus = shanghaiStatus;
            // Only the left-button close refreshes the view; the plain close handler is cleared.
            popup.OnLeftButtonCloseFinish = () =>
            {
                UpdateView();
            };
            popup.OnCloseFinish = null;
        }

        void OpenShopPopup()
        {
            var popup = PopupUtil.CreatePopup<ShopPopup>();

            // Any close of the shop refreshes crystals and the other counters.
            popup.OnCloseFinish = () =>
            {
                UpdateView();
            };
        }
    }

}
