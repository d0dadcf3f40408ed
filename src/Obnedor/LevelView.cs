/*
 * Shows a grade from a level point. Setting LevelPoint looks up a grade JSON and parses it into
 * GradeData. It then swaps the grade name sprite, keeping the old one on a second sprite, lights
 * the sub-grade markers and stores the experience borders around the point. LevelView2 reuses the
 * static helpers ConvertGradeData, UpdateSubGradeView, GetBorderNeedExp and GetCurrentLevelIndex.
 * The animation methods either play the change from the old sprite to the new one or skip it by
 * removing the tweens.
 */
using UnityEngine;
using System.Collections.Generic;
using Obnedor.UniLib;
using MiniJSON;

namespace Obnedor
{
    public class LevelView : MonoBehaviour
    {
        [SerializeField]
        UILabel levelLabel;
        [SerializeField]
        UILabel prevLevelLabel;
        [SerializeField]
        UISprite levelNameSprite;
        [SerializeField]
        UISprite prevLevelNameSprite;
        [SerializeField]
        GameObject[] subGradeObjects;

        int levelPoint;

        #region プロパティ

        public int LevelPoint
        {
            get
            {
                return levelPoint;
            }
            set
            {
                levelPoint = value;
                UpdateView();
            }
        }

        /// <summary>
        /// 境目の経験値(レベル)
        /// prevLevelNeedExp < 対象得点 < nextLevelNeedExp
        /// </summary>
        public int PrevLevelNeedExp { get; private set; }
        public int NextLevelNeedExp { get; private set; }

        public bool IsMaxLevel { get; private set; }
        public bool IsActiveLeftSphere { get; private set; }
        public bool IsActiveRightSphere { get; private set; }

        #endregion


        void UpdateView()
        {
            var gradeJson = ShLib.getGrade(LevelPoint);
            var gradeData = ConvertGradeData(gradeJson);

            // 古いやつ表示
            prevLevelNameSprite.spriteName = levelNameSprite.spriteName;
            levelNameSprite.MakePixelPerfect();

            // An empty imgName leaves the current sprite showing the previous grade.
            if (!string.IsNullOrEmpty(gradeData.imgName))
            {
                // 新しいやつ表示
                levelNameSprite.gameObject.SetActive(true);
                levelNameSprite.spriteName = gradeData.imgName;
                levelNameSprite.MakePixelPerfect();
            }

            UpdateSubGradeView(subGradeObjects, gradeData.subGrade);

            _SetBorderNeedExp();
            // The top grade is flagged once the lower border reaches the last GRADE_POINT entry.
            if (PrevLevelNeedExp >= ShLib.GRADE_POINT[ShLib.GRADE_POINT.Length - 1])
            {
                IsMaxLevel = true;
            }
        }

        /// <summary>
        /// JSON文字列からデータ取得
        /// </summary>
        /// <param name="json">JSON文字列</param>
        /// <returns></returns>
        public static GradeData ConvertGradeData(string json)
        {
            // The JSON must be an object holding the Grade, SubGrade, imgName and level keys. A
            // missing key makes the dictionary indexer throw KeyNotFoundException, and a
            // non-object result leaves dic null.
            var dic = Json.Deserialize(json) as Dictionary<string, object>;
            return new GradeData()
            {
                grade = dic["Grade"] as string,
                subGrade = ObnedorTools.ToInt(dic["SubGrade"]),
                imgName = dic["imgName"] as string,
                level = ObnedorTools.ToInt(dic["level"])	// 20131108追加
            };
        }

        public class GradeData
        {
            public string grade;
            public int subGrade;
            public string imgName;
            public int level;	// 20131108追加
        }

        public static void UpdateSubGradeView(GameObject[] subGradeObjects, long subGrade)
        {
            // Lights the first subGrade objects and hides the rest: subGrade 2 with four objects
            // activates indexes 0 and 1 only. Tweens are enabled on every object either way.
            for (int i = 0; i < subGradeObjects.Length; i++)
            {
                bool activeYellow = subGrade > i;
                subGradeObjects[i].SetActive(activeYellow);

                var tweens = subGradeObjects[i].GetComponents<UITweener>();
                foreach (var tween in tweens)
                {
                    tween.enabled = true;
                }
            }
        }

        void _SetBorderNeedExp()
        {
            var borderPoints = GetBorderNeedExp(LevelPoint);
            PrevLevelNeedExp = borderPoints[0];
            NextLevelNeedExp = borderPoints[1];
        }

        /// <summary>
        /// 境目の経験値(レベル)
        /// prevPoint < LevelPoint < nextPoint
        /// </summary>
        /// <param name="LevelPoint"></param>
        /// <returns>[0]=Prev,[1]=Next</returns>
        public static int[] GetBorderNeedExp(int LevelPoint)
        {
            var index = ShLib.getCurrentPointIndex(LevelPoint);
            // Indexes past 2 are grouped in threes: index 7 gives prev 6 and next 9, and index 3
            // gives 3 and 6.
            var index_prev = (index / 3) * 3;
            var index_next = index_prev + 3;
            switch (index)
            {
                // Index 0 uses entries 0 and 1, and indexes 1 and 2 share entries 1 and 3; these
                // fall outside the groups of three.
                case 0:
                    index_prev = 0;	// 傷跡なし
                    index_next = 1;

                    break;
                case 1:
                case 2:
                    index_prev = 1;	// ある乙女
                    index_next = 3;

                    break;
                default:
                    // At or past the last entry there is no higher border, so both values come
                    // from the same entry.
                    if (index >= ShLib.GRADE_POINT.Length - 1)
                    {
                        index_next = index_prev;
                    }
                    break;
            }

            int[] borderPoints = { ShLib.GRADE_POINT[index_prev], ShLib.GRADE_POINT[index_next] };

            // 新レベルシステム追加に伴い、修正
            // レベル99以上の場合
            if (LevelPoint >= ShLib.GRADE_MAX_POINT)
            {
                borderPoints = ShLib.GetBorderExpForOverLevel(LevelPoint);
            }

            return borderPoints;
        }

        /// <summary>
        /// 現在のレベル番号
        /// </summary>
        /// <param name="LevelPoint"></param>
        /// <returns>レベル番号</returns>
        public static int GetCurrentLevelIndex(int LevelPoint)
        {
            var index = 0;
            var currentIndex = ShLib.getCurrentPointIndex(LevelPoint);
            // Follows the grouping in GetBorderNeedExp: index 0 is level 1, indexes 1 and 2 are
            // level 2, and from 3 on each block of three adds one. So indexes 3 and 5 give 3, and
            // index 6 gives 4.
            switch (currentIndex)
            {
                case 0:
                    index = 1;
                    break;
                case 1:
                case 2:
                    index = 2;
                    break;
                default:
                    index = (currentIndex / 3) + 2;
                    break;
            }

            return index;
        }

        /// <summary>
        /// レベルの表示をアニメーションで書き換えるようにする
        /// </summary>
        public void PlayLevelNameAnimation()
        {
            // Tweens are enabled first and then rewound by ResetTweener, so both sprites and the
            // sub-grade markers play from their start values.
            prevLevelNameSprite.gameObject.SetActive(true);
            var tweens = levelNameSprite.GetComponents<UITweener>();
            foreach (var tween in tweens)
            {
                tween.enabled = true;
            }

            tweens = prevLevelNameSprite.GetComponents<UITweener>();
            foreach (var tween in tweens)
            {
                tween.enabled = true;
            }

            ResetTweener();
        }

        /// <summary>
        /// レベルアップアニメーションが終わったあとに呼び出す
        /// </summary>
        public void FinishLevelAnim()
        {
            // アニメーション無しパターンでもここは使うのでほんとは最後のゲームオブジェクト指定で良いんだけど一気にやっとく
            prevLevelNameSprite.spriteName = levelNameSprite.spriteName;
            prevLevelNameSprite.MakePixelPerfect();
            // Depth grows by 2 on every call, so repeated calls keep lifting the previous sprite
            // higher.
            prevLevelNameSprite.depth += 2;
        }

        /// <summary>
        /// 現在のスプライトが表示されるようにアニメーションリセット
        /// </summary>
        void ResetTweener()
        {
            var tweens = levelNameSprite.GetComponents<UITweener>();
            var prevTweens = prevLevelNameSprite.GetComponents<UITweener>();
            foreach (var tween in tweens)
            {
                tween.ResetToBeginning();
            }
            foreach (var tween in prevTweens)
            {
                tween.ResetToBeginning();
            }

            for (int i = 0; i < subGradeObjects.Length; i++)
            {
                tweens = subGradeObjects[i].GetComponents<UITweener>();
                foreach (var tween in tweens)
                {
                    tween.ResetToBeginning();
                }
            }
        }

        /// <summary>
        /// ランキングのランクの段位表示をスキップ
        /// </summary>
        public void SkipAnim()
        {
            // The current sprite ends fully visible and the previous one fully transparent.
            _SkipAnim(levelNameSprite);
            levelNameSprite.alpha = 1.0f;

            _SkipAnim(prevLevelNameSprite);
            prevLevelNameSprite.alpha = 0.0f;
        }

        void _SkipAnim(UIWidget target)
        {
            var twa = target.GetComponent<TweenAlpha>();
            var tws = target.GetComponent<TweenScale>();

            // Removing the alpha and scale tweens stops them from changing the sprite again, and
            // Unity destroys them at the end of the frame. Later PlayLevelNameAnimation calls find
            // none of these tweens on the two sprites.
            Destroy(twa);
            Destroy(tws);

            target.transform.localScale = Vector3.one;
        }
    }
}
