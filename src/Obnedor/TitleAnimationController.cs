using UnityEngine;

namespace Obnedor
{
	public class TitleAnimationController : MonoBehaviour
	{
        [SerializeField]
        private UILabel marqueeLabel;

        [SerializeField]
        private TitleLogo titleLogo;

        [SerializeField]
        private TitleStartDirecting startDirecting;

        [SerializeField]
        private GameObject companyLogo;
        [SerializeField]
        private GameObject copyrightLogo;

        private UITexture background;

		
		void Start()
        {
            CompanyLogoControll();
            StartDirectingControll();

        }

        public void OffAnimationSkip()
        {
            // Disables the sequence object's collider; OnClick also checks IsEnabledClick before
            // skipping.
            startDirecting.GetComponent<Collider>().enabled = false;
        }

        /// <summary>
        /// コンテンツロゴ（会社のロゴ）のコントロール
        /// </summary>
        private void CompanyLogoControll()
        {
            //データがなければアニメーションを止める
            DataManager dataManager = UserDataUtil.GetDataManager();
            // Treats missing news and empty text the same way.
            if (dataManager.MainNews == null || string.IsNullOrEmpty(dataManager.MainNews.InfoText))
            {
                marqueeLabel.gameObject.SetActive(false);
                StopCompanyLogoAnimation();
                return;
            }

            marqueeLabel.text = dataManager.MainNews.InfoText;
        }

        private void StartDirectingControll()
        {
            //起動中アニメーションからたどり着いていなければ、Start演出を再生しない
            if (SceneBase.PrevSceneName != "Logo")
            {
                DontPlayStartDirectingAnimation();
            }

        }

        private void OnClick()
        {
            if(startDirecting.IsEnabledClick)
            {
                DontPlayStartDirectingAnimation();
            }
            
        }

        /// <summary>
        /// Reached from Start and from clicks, and calls FinishDirection each time.
        /// </summary>
        public void DontPlayStartDirectingAnimation()
        {
            Debug.Log("DontPlayStartDirectingAnimation");
            startDirecting.gameObject.SetActive(false);
            titleLogo.DontPlayAnimation();
            var titleScene = ShanghaiTools.FindObject<TitleSceneManager>();
            titleScene.FinishDirection();
        }

        private void StopCompanyLogoAnimation()
        {
            UITweener[] tweeners = new UITweener[]
            {
                companyLogo.GetComponent<TweenPosition>(),
                companyLogo.GetComponent<TweenAlpha>(),
                copyrightLogo.GetComponent<TweenPosition>(),
                copyrightLogo.GetComponent<TweenAlpha>()
            };

            // Destroy removes the components at the end of the frame.
            foreach (UITweener tweener in tweeners)
            {
                Destroy(tweener);
            }
        }

    }
}
