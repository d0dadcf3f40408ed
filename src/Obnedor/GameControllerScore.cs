/*
 * Scores each captured pair of tiles and drives the score display: labels, a bar, rank stars and a
 * rank line. All score state is read and written through wrapper properties over gameParameter, so
 * it is shared with the controller that resets it at round start. CalclateAndPushScore updates the
 * counters and the total, and pushes the previous category, the previous type and the added score
 * onto three stacks. ShowScoreAndUpdateBar then shows the added points and refreshes the label,
 * the bar and the stars. ResetBar and ResetStar return the bar and stars to their starting sizes.
 */
using System.Collections.Generic;
using UnityEngine;
using ShanghaiLib;

namespace Obnedor
{
    public class GameControllerScore : GameControllerBase
    {
        [SerializeField]
        private GameObject ScoreBar = null;             // スコアバー
        [SerializeField]
        private UICustomFontLabel ScoreLabel = null;    // スコアラベル
        [SerializeField]
        private UILabel ScoreLabel2 = null;             // スコアラベル（開放階級用）

        [SerializeField]
        private GameObject[] ScoreStars = null;         // スコアスター

        [SerializeField]
        private AnimationCurve StarAnimation = null;    // スコアアニメ用のアニメーションカーブ

        [SerializeField]
        private GameObject ArankLine = null;            // やりこみランク用 スコアバーの横のライン

        [SerializeField]
        public GameObject ScoreActivity;

        protected int SeltaroKazu
        {
            get { return gameParameter.SeltaroKazu; }
        }

        protected int RankMaxNum
        {
            // RankMaxNum is the denominator for both the bar width and the rank line position.
            get { return ShLib.CheckMaxScore(SeltaroKazu, false); }
        }

        protected Stack<int> getScoreHistory
        {
            get { return gameParameter.GetScoreHistory; }
        }

        protected Stack<ushort> prevCategory
        {
            get { return gameParameter.PrevCategory; }
        }

        protected Stack<uint> prevScoreSeltaroType
        {
            get { return gameParameter.PrevScoreSeltaroType; }
        }

        /// <summary>
        /// These properties hold no state of their own. Each get or set goes straight to
        /// gameParameter.
        /// </summary>
        protected int ScoreSeltaroCount
        {
            get { return gameParameter.ScoreSeltaroCount; }
            set { gameParameter.ScoreSeltaroCount = value; }
        }

        protected uint ScoreSeltaroType
        {
            get { return gameParameter.ScoreSeltaroType; }
            set { gameParameter.ScoreSeltaroType = value; }
        }

        protected int ScoreSeltaroCombo
        {
            get { return gameParameter.ScoreSeltaroCombo; }
            set { gameParameter.ScoreSeltaroCombo = value; }
        }

        protected int ScoreTotal
        {
            get { return gameParameter.ScoreTotal; }
            set { gameParameter.ScoreTotal = value; }
        }

        protected ushort ScoreCategory
        {
            get { return gameParameter.ScoreCategory; }
            set { gameParameter.ScoreCategory = value; }
        }

        // 基本ルール：Trishangaraの場合だけ測定
        public void SetArankLine()
        {
            if (ArankLine == null)
            {
                return;
            }
            int MaxScore = ShLib.CheckMaxScore(gameParameter.SeltaroKazu, true);                                // 最高得点
            // The line is moved by the share of RankMaxNum that MaxScore represents, across a
            // 130-unit span. For example, a MaxScore half of RankMaxNum moves it 65 units. The
            // offset is added to the current x, so each call moves the line further.
            float barLength = ((float)MaxScore / (float)RankMaxNum) * 130.0f;   // 最高得点がRankMaxNumに対してどの割合か
            ArankLine.transform.localPosition = new Vector3(ArankLine.transform.localPosition.x + barLength,
                                                            ArankLine.transform.localPosition.y, 1);
        }

        public void UpdateStar()
        {
            if (ScoreStars == null || ScoreStars.Length == 0 || StarAnimation == null)
            {
                return;
            }

            for (int i = 0; i < ScoreStars.Length; i++)
            {
                // If any star is null, the method stops before any star is changed.
                if (ScoreStars[i] == null)
                {
                    return;
                }
            }

            int clearLank = ShLib.CheckRank(gameParameter.SeltaroKazu, ScoreTotal);

            for (int i = 0; i < ScoreStars.Length; i++)
            {
                // The first clearLank stars qualify: clearLank 2 covers indexes 0 and 1.
                if (i <= clearLank - 1)
                {
                    // The exact float comparison works because ResetStar sets the scale to exactly
                    // 0.2f. A star that has already grown is not animated again, and a total of 0
                    // animates none.
                    if (ScoreStars[i].transform.localScale.x == 0.2f && ScoreTotal != 0)
                    {
                        var star = TweenScale.Begin(ScoreStars[i], 0.8f, new Vector3(0.6f, 0.6f, 1f));
                        star.animationCurve = StarAnimation;
                    }
                }
            }
        }

        public void ResetStar()
        {
            if (ScoreStars == null || ScoreStars.Length == 0 || StarAnimation == null)
            {
                return;
            }

            for (int i = 0; i < ScoreStars.Length; i++)
            {
                if (ScoreStars[i] == null)
                {
                    return;
                }
            }

            foreach (GameObject i in ScoreStars)
                i.transform.localScale = new Vector3(0.2f, 0.2f, 1);
        }

        public void UpdateBar()
        {
            if (ScoreBar == null)
            {
                return;
            }

            // The width is the total's share of RankMaxNum, capped at 1. For example, 300 of 600
            // gives a half-width bar.
            float width = (float)ScoreTotal / RankMaxNum;
            width = width > 1 ? 1 : width;
            ScoreBar.transform.localScale = new Vector3(width, 1, 1);
        }

        public void ResetBar()
        {
            if (ScoreBar == null)
            {
                return;
            }

            // An x scale of 0 hides the bar while keeping its height.
            ScoreBar.transform.localScale = new Vector3(0, 1, 1);
        }

        // 得点計算とスコア上昇ページ準備
        public int CalclateAndPushScore(SeltaroObject seltaroObject)
        {
            int SELTARO_BONUS = 0;
            int baseScore = 0;
            int addScore = 0;
            // The base points per tile are 9 for dragon and luck, 7 for the three suits, and 5 for
            // any other category.
            ushort category = (ushort)seltaroObject.type.Category;

            // 牌の種類
            if (category == (ushort)SeltaroCategory.DRAGON || category == (ushort)SeltaroCategory.LUCK)
            {
                baseScore = 9;      // 1牌あたりの点数
            }
            else if (category == (ushort)SeltaroCategory.SOUZU || category == (ushort)SeltaroCategory.PINZU || category == (ushort)SeltaroCategory.MANZU)
            {
                baseScore = 7;
            }
            else
            {
                baseScore = 5;
            }

            // カテゴリーボーナス判定
            prevCategory.Push(ScoreCategory);
            if (category == ScoreCategory)
            {
                ScoreSeltaroCombo++;
            }
            else
            {
                ScoreCategory = category;
                ScoreSeltaroCombo = 1;
            }

            // 連続取り牌判定
            prevScoreSeltaroType.Push(ScoreSeltaroType);
            // Taking the same tile ID as the previous capture adds a flat bonus of 50.
            if (ScoreSeltaroType == seltaroObject.type.ID)
            {
                SELTARO_BONUS = 50;
            }
            else
            {
                ScoreSeltaroType = seltaroObject.type.ID;
            }

            // 得点計算（加算する得点を代入用）
            ScoreSeltaroCount++;

            // コンスは獲得した牌の数で点数が変わる
            int multiplayerScore = 1;
            if (IsConstellationScene)
            {
                ShanghaiSceneManager ss = sceneBase as ShanghaiSceneManager;
                multiplayerScore = ss.purchased == 1 ? 3 : 1;
            }

            // For example, a second capture that matches the first in both category and ID, with a
            // base of 7, gives (7*2*2+50)*1 = 78. Constellation scenes with purchased equal to 1
            // triple that result.
            addScore = (baseScore * ScoreSeltaroCount * ScoreSeltaroCombo + SELTARO_BONUS) * multiplayerScore;

            ScoreTotal += addScore;

            // 前回の加算スコアを取得用に
            getScoreHistory.Push(addScore);
            return addScore;
        }

        // 合算し得点を表示
        public void ShowScoreAndUpdateBar(int addScore, SeltaroDisplayObject hdo1, SeltaroDisplayObject hdo2)
        {
            // The second tile's object is passed before the first.
            sceneBase.ArrivalScore(new GameObject[] { hdo2.gameObject, hdo1.gameObject }, addScore);

            // 得点バーの曲を更新．スコアスターの数を更新
            DrawScore(ScoreTotal);
            UpdateBar();
            UpdateStar();
        }

        public virtual void DrawScore(int score)
        {
            // Either label may be absent. Each one present gets the same text.
            if (ScoreLabel == null && ScoreLabel2 == null)
            {
                return;
            }

            if (ScoreLabel != null)
            {
                ScoreLabel.text = score.ToString();
            }

            if (ScoreLabel2 != null)
            {
                ScoreLabel2.text = score.ToString();
            }
        }

        public void DrawAndUpdateScore(int score)
        {
            // This sets the total directly, without touching the history stacks, the bar or the
            // stars.
            ScoreTotal = score;
            DrawScore(score);
        }
    }
}
