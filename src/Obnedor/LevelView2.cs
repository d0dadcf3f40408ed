/*
 * Displays a grade and level from an experience point and animates level-ups. Create instantiates
 * the prefab under a parent, and Init must follow it: Init reads the player status that SkipAnim
 * falls back on and sets the Japanese layout. SetLevelPoint turns the point into GradeData through
 * LevelView helpers, remembers the previous grade level and redraws. UpdateLevelPoint detects when
 * NextLevelNeedExp is crossed and starts the level-up animation before redrawing.
 * FinishLevelUpAnimation and SkipAnim remove the temporary tweens and jump everything to its final
 * state.
 */
using UnityEngine;
using System;
using Obnedor.UniLib;
using System.Linq;

namespace Obnedor
{
    public class LevelView2 : MonoBehaviour
    {
        #region const

        private const string PREFAB_PATH = "Prefabs/UI/ViewParts/LevelView2";

        #endregion

        [SerializeField]
        private UISprite levelSprite;
        [SerializeField]
        private UISprite prevLevelSprite;
        [SerializeField]
        private UILabel levelLabel;
        [SerializeField]
        private UILabel prevLevelLabel;
        [SerializeField]
        private GameObject[] subGradeObjects;

        // overLevel表示用
        [SerializeField]
        private Vector3 overLevelSpritePos = new Vector3(0, 32, 0);
        [SerializeField]
        private float overLevelSpriteScale = 0.75f;
        [SerializeField]
        private UICustomFontLabel overLevelLabel_ja; // ありです レベルx
        [SerializeField]
        private UIWidget overLevelWidget_ja;
        [SerializeField]
        private UICustomFontLabel prevOverLevelLabel_ja;// ornament_level用
        [SerializeField]
        private UIWidget prevOverLevelWidget_ja;

        // 言語別アクティブ管理
        [SerializeField]
        private UnityEngine.GameObject active_ja;
        [SerializeField]
        private GameObject active_en;

        // levelUpエフェクト
        [SerializeField]
        private ParticleSystem levelUpEffect;

        // 前回表示オブジェクト終了イベント
        public delegate void OnAnimFinish();
        /// <summary>
        /// Raised through FinishPrevObjectAnimation when the first-level-up position tween ends.
        /// </summary>
        public OnAnimFinish onPrevObjectAnimationFinish;

        #region プロパティ

        private int exp;
        /// <summary>
        /// 境目の経験値(レベル)
        /// prevLevelNeedExp < 対象得点 < nextLevelNeedExp
        /// </summary>
        public int PrevLevelNeedExp { get; private set; }
        public int NextLevelNeedExp { get; private set; }
        private LevelView.GradeData gradeData;
        /// <summary>
        /// Grade level held before the latest SetLevelPoint; it stays 0 until a second call.
        /// </summary>
        private int prevLevel;

        /// <summary>
        /// While this is true, UpdateView_ja leaves sprite position and scale to the running
        /// tweens; SkipAnim clears it.
        /// </summary>
        private bool isFirstLevelup = false; // 初レベルアップフラグ

        #endregion

        /// <summary>
        /// TweenScale added during a first level-up, kept so FinishLevelUpAnimation can destroy it.
        /// </summary>
        private TweenScale levelUpTS;
        private ShanghaiStatus status;

        private bool isJapanese = true;

        public void Init()
        {
            status = UserDataUtil.GetShanghaiStatus();

            isJapanese = true;
            SetLanguage(isJapanese ? SystemLanguage.Japanese : SystemLanguage.English);
        }

        /// <summary>
        /// レベルポイント設定、PointからGradeDataと境界レベルを取得する
        /// </summary>
        /// <param name="point"></param>
        public void SetLevelPoint(int point)
        {
            exp = point;
            if (gradeData != null)
            {
                // The old grade's level is saved before gradeData is replaced; on the first call
                // prevLevel stays 0.
                prevLevel = gradeData.level;
            }
            gradeData = LevelView.ConvertGradeData(ShLib.getGrade(exp));

            UpdateView();
        }

        void LateUpdate()
        {
        }

        /// <summary>
        /// テスト動作用
        /// </summary>
        public bool UpdateLevelPoint(int point)
        {
            bool isLevelUp = false;

            // Before any SetLevelPoint, NextLevelNeedExp is 0, so every point counts as a
            // level-up.
            if (point >= NextLevelNeedExp)
            {
                isLevelUp = true;
                // この下はレベルアップのため並び替えの必要なし
                point = NextLevelNeedExp; // 次のポイントに到達してしまった場合はとりあえず現状値に設定しておく
                // True only when prevLevel is 0 and the clamped point reaches LEVEL1_POINT.
                isFirstLevelup = ((prevLevel == 0) && (point >= ShLib.LEVEL1_POINT));

                // The animation starts before SetLevelPoint, so it still sees the old gradeData
                // and sprite names and can copy them to the previous widgets. The new grade is
                // applied afterwards.
                StartLevelUpAnimation();
            }

            SetLevelPoint(point);

            return isLevelUp;
        }

        private void UpdateView()
        {
            // Nothing is drawn before the first SetLevelPoint.
            if (gradeData == null)
            {
                return;
            }

            if (isJapanese)
            {
                UpdateView_ja();
            }
            else
            {
                UpdateView_en();
            }

            // 小さいやつ
            LevelView.UpdateSubGradeView(subGradeObjects, gradeData.subGrade);

            // 境界経験値
            var borderPoints = LevelView.GetBorderNeedExp(exp);
            PrevLevelNeedExp = borderPoints[0];
            NextLevelNeedExp = borderPoints[1];
        }

        private void UpdateView_ja()
        {
            // 段位スプライトはサイズ変更しないように（75%の時があるので）
            Vector3 orgScale = levelSprite.transform.localScale;
            // MakePixelPerfect resizes the sprite, so the saved scale is put back afterwards to
            // keep a shrunk sprite shrunk.
            levelSprite.spriteName = gradeData.imgName;
            levelSprite.MakePixelPerfect();
            levelSprite.transform.localScale = orgScale;

            // 一桁あられもつける
            if (gradeData.level > 0)
            {
                // Level 5 shows "L5"; level 0 clears the label.
                overLevelLabel_ja.text = string.Format("L{0}", gradeData.level);
            }
            else
            {
                overLevelLabel_ja.text = string.Empty;
            }
            // Sending "Update" makes the custom font label rebuild now; DontRequireReceiver avoids
            // an error when no component has that method.
            overLevelLabel_ja.SendMessage("Update", SendMessageOptions.DontRequireReceiver);

            // 初レベルアップ直後は変更しない
            if (!isFirstLevelup && gradeData.level > 0)
            {
                // 拡大縮小はさせない
                levelSprite.transform.localPosition = overLevelSpritePos;
                // With an over-level and no first level-up running, both sprites snap to the
                // shrunk over-level layout. During a first level-up neither branch runs, and the
                // tweens move the sprite instead.
                prevLevelSprite.transform.localPosition = overLevelSpritePos;
                levelSprite.transform.localScale = new Vector3(overLevelSpriteScale, overLevelSpriteScale, overLevelSpriteScale);
                prevLevelSprite.transform.localScale = new Vector3(overLevelSpriteScale, overLevelSpriteScale, overLevelSpriteScale);

                overLevelWidget_ja.alpha = 1f;
            }
            else if (gradeData.level == 0)
            {
                // 戻す
                levelSprite.transform.localPosition = Vector3.zero;
                prevLevelSprite.transform.localPosition = Vector3.zero;
                levelSprite.transform.localScale = Vector3.one;
                prevLevelSprite.transform.localScale = Vector3.one;
            }
        }

        private void UpdateView_en()
        {
            // Point index 6 gives level 4 from GetCurrentLevelIndex, and grade level 2 makes it
            // "LEVEL 6".
            levelLabel.text = String.Format("LEVEL {0}", LevelView.GetCurrentLevelIndex(exp) + gradeData.level);
        }

        public void UpdateDepth()
        {
            // The over-level labels sit just above the grade sprite: the previous one at +1 and
            // the current one at +2.
            var baseDepth = levelSprite.depth;
            // Depth設定
            prevOverLevelLabel_ja.depth = baseDepth + 1;  // ある乙女前のあられ
            overLevelLabel_ja.depth = baseDepth + 2;      // ある乙女のあられ
        }

        #region レベルアップアニメーション
        /// <summary>
        /// レベルアップアニメーション
        /// </summary>
        private void StartLevelUpAnimation()
        {
            if (isJapanese)
            {
                StartLevelUpAnimation_ja();
            }
            else
            {
                StartLevelUpAnimation_en();
            }

            // Sub-grade tweens are rewound only when the old grade had no over-level and this is
            // not the first level-up.
            if (prevLevel == 0 && !isFirstLevelup)
            {
                // 小さいレベル表示のアニメーションをリセット
                foreach (var subGradeObject in subGradeObjects)
                {
                    var tweens = subGradeObject.GetComponents<UITweener>();
                    foreach (var tween in tweens)
                    {
                        tween.ResetToBeginning();
                    }
                }
            }

            var panels = gameObject.GetComponentsInParent<UIPanel>();
            if (panels.Length > 0)
            {
                // Only the first UIPanel found from this object upward is refreshed.
                panels[0].Refresh();
            }

            // エフェクト
            if (isFirstLevelup || gradeData.level > 0)
            {
                // The effect plays for a first level-up or any over-level grade, and only if one
                // is assigned.
                if (levelUpEffect != null)
                {
                    levelUpEffect.Play();
                }
            }
        }

        private void StartLevelUpAnimation_ja()
        {
            // A first level-up moves and shrinks the sprite into the over-level layout over 0.2
            // seconds, and the position tween's onFinished raises onPrevObjectAnimationFinish.
            // With ignoreTimeScale false, both tweens follow Time.timeScale.
            if (isFirstLevelup)
            {
                // ある乙女のみの表現なので、拡大縮小
                var pos = overLevelSpritePos;
                var ease = TweenPosition.Begin(levelSprite.gameObject, 0.2f, pos);
                ease.ignoreTimeScale = false;
                EventDelegate.Set(ease.onFinished, LambdaCallback.Create(levelSprite.gameObject, () =>
                        {
                            FinishPrevObjectAnimation();
                        }).Exec
                    );

                var scale = new Vector3(overLevelSpriteScale, overLevelSpriteScale, overLevelSpriteScale);
                // Kept in levelUpTS so FinishLevelUpAnimation can destroy this added component.
                levelUpTS = levelSprite.gameObject.AddComponent<TweenScale>();
                levelUpTS.ignoreTimeScale = false;
                levelUpTS.duration = 0.2f;
                levelUpTS.from = Vector3.one;
                levelUpTS.to = scale;
                levelUpTS.PlayForward();

                // レベル表示する
                overLevelWidget_ja.alpha = 0;
                PlayTween(overLevelWidget_ja.gameObject);

                // 拡大縮小のためここでも設定しておく
                prevLevelSprite.transform.localPosition = pos;
                // The previous sprite is snapped to the same place and scale so it lines up with
                // the tweened current one.
                prevLevelSprite.transform.localScale = scale;
                
            }
            else if (gradeData.level == 0)
            {
                // Without an over-level, the previous sprite takes the old grade image and the
                // current one starts transparent before both objects' tweens play.
                prevLevelSprite.spriteName = levelSprite.spriteName;
                levelSprite.alpha = 0;
                PlayTween(levelSprite.gameObject);

                prevLevelSprite.alpha = 1.0f;
                PlayTween(prevLevelSprite.gameObject);
            }
            else
            {
                // あられがある場合の表示
                prevOverLevelWidget_ja.alpha = 1;
                // The previous label copies the old "L" text, which is still there because
                // SetLevelPoint has not run yet. Its child sprites are forced visible and marked
                // changed so the copy draws at once.
                prevOverLevelLabel_ja.text = overLevelLabel_ja.text;
                prevOverLevelLabel_ja.SendMessage("Update", SendMessageOptions.DontRequireReceiver);
                var sprites = prevOverLevelLabel_ja.GetComponentsInChildren<UISprite>();
                foreach (var sprite in sprites)
                {
                    sprite.alpha = 1;
                    sprite.ParentHasChanged();
                    sprite.MarkAsChanged();
                }
                prevOverLevelWidget_ja.MarkAsChanged();

                // The current label starts at alpha 0, then the tweens on both label widgets play.
                overLevelWidget_ja.alpha = 0;
                PlayTween(overLevelWidget_ja.gameObject);

                PlayTween(prevOverLevelWidget_ja.gameObject);
            }
        }

        private void StartLevelUpAnimation_en()
        {
            // prevLevelLabel keeps the old text while both labels' tweens play.
            prevLevelLabel.text = levelLabel.text; 
            PlayTween(levelLabel.gameObject);
            PlayTween(prevLevelLabel.gameObject);
        }

        private void PlayTween(GameObject target)
        {
            var tweens = target.GetComponents<UITweener>();
            if (tweens.Length > 0)
            {
                foreach (var tween in tweens)
                {
                    // Rewinding after PlayForward makes each tween restart from its start value,
                    // wherever it had got to.
                    tween.tweenFactor = 0;
                    tween.PlayForward();
                    tween.ResetToBeginning();
                }
            }
        }

        private void FinishTween(GameObject target)
        {
            var tweens = target.GetComponents<UITweener>();
            if (tweens.Length > 0)
            {
                foreach (var tween in tweens)
                {
                    // A factor of 1 puts each tween at its end state.
                    tween.tweenFactor = 1;
                }
            }
        }

        public void FinishLevelUpAnimation()
        {
            // Removes the position tween that TweenPosition.Begin added and the first-level-up
            // scale tween. levelUpTS is cleared so a second call skips it.
            var tps = levelSprite.GetComponent<TweenPosition>();
            if (tps)
            {
                Destroy(tps);
            }
            if (levelUpTS)
            {
                Destroy(levelUpTS);
                levelUpTS = null;
            }

            UpdateDepth();
        }

        public void FinishPrevObjectAnimation()
        {
            if (onPrevObjectAnimationFinish != null)
            {
                onPrevObjectAnimationFinish();
            }           
        }
        #endregion

        #region スキップ

        public void SkipAnim(int point = -1)
        {
            FinishLevelUpAnimation();
            // Clearing the flag before SetLevelPoint lets UpdateView_ja apply the final over-level
            // layout at once. A negative point takes the stored status.LevelPoint, which needs
            // Init to have run.
            isFirstLevelup = false;

            SetLevelPoint(point >= 0 ? point : status.LevelPoint);

            // 小さい方のレベルも表示状態に
            foreach (var subGradeObject in subGradeObjects)
            {
                FinishTween(subGradeObject);
            }
        }

        #endregion

        #region 言語・作成関連

        private void SetLanguage(SystemLanguage lang)
        {
            if (lang == SystemLanguage.Japanese)
            {
                // Japanese shows the Japanese widget root and hides the English one; any other
                // language does the reverse.
                active_ja.SetActive(true);
                active_en.SetActive(false);
            }
            else
            {
                active_ja.SetActive(false);
                active_en.SetActive(true);
            }
        }

        public static LevelView2 Create(GameObject parent)
        {
            LevelView2 ret = ShanghaiTools.CreateFromResourcePrefabInParent<LevelView2>(PREFAB_PATH, parent);
            if (parent != null)
            {
                // The new view is moved to the parent's layer so it renders with the parent's UI.
                NGUITools.SetLayer(ret.gameObject, parent.layer);
            }
            return ret;
        }

        #endregion
    }
}
