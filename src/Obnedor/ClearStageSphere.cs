/*
 * Cleared stage node: each refresh picks the sphere sprite from the cleared rank, shows one star
 * per rank, shows a story button on boss stages and writes the stage number. The rank-star
 * animation runs in order: InitAnim shrinks the stars, PlayRankAnim starts their scale tweens, and
 * FinishRankAnim counts finished stars and fires OnFinishAnim once the count reaches the rank.
 */
using System;
using UnityEngine;

namespace Obnedor
{

    public class ClearStageSphere : StageSphereBase
    {
        [SerializeField]
        private UISprite sphereSprite;

        [SerializeField]
        private UICustomFontLabel numberLabel;

        [SerializeField]
        private GameObject storyButton;

        [SerializeField]
        private GameObject[] rankStarArray;

        public Action OnFinishAnim { get; set; }

        /// <summary>
        /// Never reset, so it keeps counting across animation runs.
        /// </summary>
        private int finishRankAnimCnt = 0;

        protected override void UpdateView()
        {
            base.UpdateView();
            sphereSprite.spriteName = StageDataUtil.GetClearSphereSpriteName(StageData.ClearedRank);
            SetRankView();
            SetStoryButton();
            SetNumber();
        }

        private void SetStoryButton()
        {
            bool isBoss = StageDataUtil.IsBossStage(StageData.StageNum);
            storyButton.SetActive(isBoss);
        }

        private void SetNumber()
        {
            numberLabel.text = StageData.StageNum.ToString();
            numberLabel.hadChanged = true;
        }

        public void InitAnim()
        {
            foreach (var rankStar in rankStarArray)
            {
                rankStar.transform.localScale = Vector3.zero;
            }
        }

        public void PlayRankAnim()
        {
            foreach (var rankStar in rankStarArray)
            {
                TweenScale tweenScale = rankStar.GetComponent<TweenScale>();
                // Enabling the tween with the scale at zero makes each star grow from nothing.
                tweenScale.enabled = true;
                rankStar.transform.localScale = Vector3.zero;
            }
        }

        private void SetRankView()
        {
            for (int i = 0; i < rankStarArray.Length; i++)
            {
                // Activates stars 0 to rank-1; e.g. rank 2 turns on stars 0 and 1. Stars beyond
                // the rank are left as they are.
                if (StageData.ClearedRank <= i)
                    break;

                rankStarArray[i].SetActive(true);
            }
        }

        public void FinishRankAnim()
        {
            this.finishRankAnimCnt++;

            // With rank 3 the third call fires the callback, and so does every later call; with
            // rank 0 the first call already fires it.
            if(StageData.ClearedRank <= finishRankAnimCnt)
            {
                if(OnFinishAnim != null)
                {
                    OnFinishAnim();
                }
            }
        }

        private void OnClickStoryButton()
        {
            OpenStoryPopup();
        }

        /// <summary>
        /// ストーリーのポップアップを開く
        /// </summary>
        void OpenStoryPopup()
        {
            ShanghaiStatus shanghaiStatus= UserDataUtil.GetShanghaiStatus();
            bool isHard = CommonManager.GetInstance().IsHard;

            var popup = PopupUtil.CreatePopup<StoryPopup>();
            // The area follows the current mode, and both properties are set before Init.
            popup.Area = isHard ? shanghaiStatus.CurrentAreaHard : shanghaiStatus.CurrentArea;
            popup.StageIndex = StageData.StageNum;
            popup.Init();
        }

    }

}
