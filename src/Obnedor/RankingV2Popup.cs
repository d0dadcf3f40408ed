/*
 * Shows a paged event ranking popup for three modes, "infinity", "survival" and "time_attack",
 * with tabs, a reward table and a page range label. Init records the id and mode. The mode's Init
 * method then reads the ranking list from dataManager.EventRanking's cache, or requests it with
 * SetSendParam and SendEvent2Ranking; the success callback fills the rows and the failure callback
 * shows the empty view. Tab handlers change the shared category, tense, kind or tiles_num fields
 * and reload through ChangeList. ChangeList pages through rankingList from dataPos, fading the old
 * rows out in a copied prev list while the new rows fade in. Row objects are pooled in currentList
 * and prevList and cloned from per-mode template columns.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Collections.Generic;

namespace Obnedor {
    public class RankingV2Popup : SimplePopup {

        [SerializeField]
        private UISprite backgroundSprite;

        [SerializeField]
        private UILabel numberLabel;

        /// <summary>
        /// Page size: the number of rows built per page, and the step used by all the paging
        /// arithmetic.
        /// </summary>
        [SerializeField]
        private int maxColumnNum = 50;
        [SerializeField]
        private float fadeDuration = 0.2f;
        [SerializeField]
        private float fadeDelayStart = 0.15f;    // 最初のフレームのフェードディレイ
        [SerializeField]
        private float fadeDelayAdd = 0.01f;    // フェードディレイが加算される値
        [SerializeField]
        private float fadeDelayMax = 0.25f;    // 各フレームのフェードディレイの最大値
        
        /// <summary>
        /// Templates cloned by CreateColumn for each mode's rows; Init hides them so only the
        /// clones appear.
        /// </summary>
        [SerializeField]
        private Event2RankingColumn baseColumnInfinity;
        [SerializeField]
        private Event2RankingColumn baseColumnTimeAttack;
        [SerializeField]
        private Event2RankingColumn baseColumnSurvival;

        [SerializeField]
        private GameObject infinityView;
        [SerializeField]
        private GameObject timeAttackView;
        [SerializeField]
        private GameObject survivalView;
        /// <summary>
        /// current holds the rows of the shown page; prev holds a copy of the previous page that
        /// fades out during a change.
        /// </summary>
        [SerializeField]
        private UIBase current;
        [SerializeField]
        private UIGrid currentGrid;
        [SerializeField]
        private UIBase prev;
        [SerializeField]
        private UIGrid prevGrid;
        [SerializeField]
        private UIScrollView scrollView;
        [SerializeField]
        private UIScrollBar scrollBar;
        [SerializeField]
        private UIBase scrollBarRoot;
        /// <summary>
        /// Empty-state view; ChangeList reads its active state to decide whether there is an old
        /// page to fade out.
        /// </summary>
        [SerializeField]
        private UIBase noRankingData;
        [SerializeField]
        private UILabel rewardLabel;
        [SerializeField]
        private SimpleButton prevPageButton;
        [SerializeField]
        private SimpleButton nextPageButton;
        [SerializeField]
        private UILabel pageLabel;
        [SerializeField]
        private UILabel timeAttackScoreLabel;

        /// <summary>
        /// On the first page, rows 1 to 3 get topColor and every other row gets normalColor (see
        /// UpdateFrameColor).
        /// </summary>
        [SerializeField]
        private Color normalColor = new Color(0f, 1f, 0f);
        [SerializeField]
        private Color topColor = new Color(1f, 1f, 1f);
        /// <summary>
        /// Sprite names swapped onto tab buttons by UpdateCurrentListButton to mark the selected
        /// tab.
        /// </summary>
        [SerializeField]
        private string activeSpriteName;
        [SerializeField]
        private string deactiveSpriteName;
        /// <summary>
        /// Survival also uses infinityTabButtons; the index mapping is in UpdateCurrentListButton.
        /// </summary>
        [SerializeField]
        private SimpleButton[] infinityTabButtons;
        [SerializeField]
        private SimpleButton[] timeAttackTabButtons;
        [SerializeField]
        private SimpleButton[] timeAttackTilesButtons;
        

        /// <summary>
        /// category is an index into Consts.EVENT_CATEGORY; the string is sent to the server and
        /// used for cache lookups and title keys.
        /// </summary>
        private string category_str {
            get {
                return Consts.EVENT_CATEGORY[category];
            }
        }

        /// <summary>
        /// tense is an index into Consts.EVENT_TENSE.
        /// </summary>
        private string tense_str {
            get {
                return Consts.EVENT_TENSE[tense];
            }
        }

        /// <summary>
        /// kind is an index into Consts.EVENT_KIND; only time attack changes it.
        /// </summary>
        private string kind_str {
            get {
                return Consts.EVENT_KIND[kind];
            }
        }

        /// <summary>
        /// Values of 72 or more are treated as an already
        /// resolved tile count. Smaller values are an index into EVENT_TIME_ATTACK_TILES_NUM, and
        /// the 72, 108 and 144 handlers pass 0, 1 and 2.
        /// </summary>
        private int resolvedTilesNum {
            get {
                if (tiles_num >= 72) {
                    return tiles_num;
                } else {
                    return Consts.EVENT_TIME_ATTACK_TILES_NUM[tiles_num];
                }
            }
        }

        /// <summary>
        /// Row pools: entries are reused by index and never removed, and surplus rows are only
        /// deactivated.
        /// </summary>
        List<Event2RankingColumn> currentList = new List<Event2RankingColumn>();
        List<Event2RankingColumn> prevList = new List<Event2RankingColumn>();
        /// <summary>
        /// Mode string set by Init; it picks the view, the template column, the reward key and the
        /// tab button set.
        /// </summary>
        string type;
        int id = -1;
        /// <summary>
        /// Index just past the last row shown, so after a page is built it equals the highest rank
        /// on screen; ChangeList starts reading rankingList here.
        /// </summary>
        int dataPos;
        /// <summary>
        /// Border of the last reward tier, set by UpdateRewardLabel.
        /// </summary>
        int maxRanking;

        /// <summary>
        /// Alpha of backgroundSprite captured in Init, and applied again when the time attack tint
        /// replaces the color.
        /// </summary>
        private float backgroundAlpha = 1f;

        /// <summary>
        /// List for the current selection; null when the data manager has none, which leads to the
        /// empty view.
        /// </summary>
        private List<Event2RankingData> rankingList;

        /// <summary>
        /// One instance reused for every request; SetSendParam overwrites all its fields before
        /// each send.
        /// </summary>
        private Event2RankingSendParam sendParam = new Event2RankingSendParam();


        // このパラメーターをもとにランキングデータを要求する
        // カテゴリー、時制、難易度、タイルの数
        int category;
        /// <summary>
        /// The tab handlers pass 0 for current and 1 for past tense, and 0 for time and 1 for score
        /// as kind.
        /// </summary>
        int tense;
        int kind;
        int tiles_num;


        // 指定のカテゴリー、時制、難易度、タイルの数を文字列に変換して
        // SendParamにセットする
        private void SetSendParam() {
            // Sends the resolved tile count rather than the tab index, so an index of 0 becomes
            // the first entry of Consts.EVENT_TIME_ATTACK_TILES_NUM.
            sendParam.id = id;
            sendParam.type = type;
            sendParam.category = category_str;
            sendParam.tense = tense_str;
            sendParam.kind = kind_str;
            sendParam.tiles_num = resolvedTilesNum;
        }


        /// <summary>
        /// Entry point for infinity and survival; time attack goes through the InitTimeAttack
        /// overload so that tiles_num is set first. category, tense and kind keep whatever values
        /// they already hold.
        /// </summary>
        public void Init(int id, string type) {
            // When the common manager sets this flag, the whole ranking cache is dropped, so every
            // tab is fetched again.
            if (commonManager.isRankingDataDelete) {
                dataManager.EventRanking.DeleteRankingDataAll();
            }
            commonManager.StartRankingClearCountDown(1800);     // テストが出来るように30分にしておく

            this.id = id;
            this.type = type;

            // Starts with the empty view hidden; the load callbacks turn it on if there is no
            // list.
            noRankingData.Deactivate();

            baseColumnInfinity.Deactivate();
            baseColumnTimeAttack.Deactivate();
            baseColumnSurvival.Deactivate();

            // Saved before any tint so UpdateTimeAttackBackgroundColor can keep the prefab's
            // transparency.
            backgroundAlpha = backgroundSprite.color.a;


            // Runs without animation so the page buttons snap to their state before any data
            // arrives; on a first Init rankingList is null, so the label reads "--" and both
            // buttons are off.
            UpdatePageController(false);

            PopupUtil.CallOnLocalize(gameObject);
            
            if (type.Equals("infinity")) {
                InitInfinity();
            } else if (type.Equals("survival")) {
                InitSurvival();
            } else if (type.Equals("time_attack")) {
                InitTimeAttack();
            }
            
            // Runs right after the load starts, so the tab highlight follows the stored fields
            // even while a request is pending.
            UpdateCurrentListButton();
        }

        public void InitTimeAttack(int id, int tiles_num) {
            // Must be set before Init, because InitTimeAttack reads resolvedTilesNum for the
            // title, the tint and the cache lookup.
            this.tiles_num = tiles_num;
            Init(id, "time_attack");
        }

        /// <summary>
        /// Labels and the reward table are set before the data is known. A cache hit builds the
        /// rows at once; otherwise the success callback builds them and the failure callback shows
        /// the empty view.
        /// </summary>
        private void InitInfinity()
        {
            UpdateTitleLabel();

            infinityView.SetActive(true);
            timeAttackView.SetActive(false);
            survivalView.SetActive(false);
            
            UpdateRewardLabel();

            if (dataManager.EventRanking.ContainsDataInfinity(category_str, tense_str))
            {
                _InitInfinity();
            }
            else
            {
                SetSendParam();
                StartListChange();
                dataManager.SendEvent2Ranking(sendParam, () => _InitInfinity(), () => ShowNoData());
            }
        }

        /// <summary>
        /// Builds the first page without fades: rows get ranks from 1 upward, and dataPos ends at
        /// the number of rows built, at most maxColumnNum. With 120 entries and a page size of 50,
        /// rows 1 to 50 are built and dataPos is 50.
        /// </summary>
        private void _InitInfinity()
        {
            EndListChange();

            rankingList = dataManager.EventRanking.GetInfinityRankingList(category_str, tense_str);

            // A null list only shows the empty view; the page label and scroll position are left
            // as they are.
            if (rankingList == null)
            {
                noRankingData.Activate();
            }
            else
            {
                dataPos = 0;
                foreach (var data in rankingList)
                {
                    var column = GetColumn(currentList, dataPos, current.trans);
                    column.SetData(type, dataPos + 1, data, 0);
                    dataPos++;
                    if (dataPos >= maxColumnNum)
                    {
                        break;
                    }
                }
                Reposition();
                UpdatePageController();

                UpdateFrameColor();
                
                // Scrolls back to the top of the new list.
                scrollBar.value = 0f;
            }
        }

        /// <summary>
        /// The five tabs pass (category, tense) pairs of (0,0), (1,0), (0,1), (1,1) and (2,1); the
        /// same pairs decide the highlighted tab in UpdateCurrentListButton.
        /// </summary>
        private void OnInfinityCurrentDaily()
        {
            InfinityCheckNewList(0, 0);
        }

        private void OnInfinityCurrentWeekly()
        {
            InfinityCheckNewList(1, 0);
        }

        private void OnInfinityPastDaily()
        {
            InfinityCheckNewList(0, 1);
        }

        private void OnInfinityPastWeekly()
        {
            InfinityCheckNewList(1, 1);
        }

        private void OnInfinityPastTotal()
        {
            InfinityCheckNewList(2, 1);
        }

        /// <summary>
        /// Returns false and does nothing when this tab is already selected; otherwise it stores
        /// the new pair, restarts paging at rank 1 and reloads with fades.
        /// </summary>
        bool InfinityCheckNewList(int newCategory, int newTense)
        {
            if (category == newCategory && tense == newTense)
            {
                return false;
            }
            category = newCategory;
            tense = newTense;
            // Reset so that ChangeList reads from the start of the new list.
            dataPos = 0;
            InfinityChangeList();
            return true;
        }

        /// <summary>
        /// A cache hit reloads synchronously; otherwise the reload waits for the request, and a
        /// failure goes to the empty view.
        /// </summary>
        void InfinityChangeList()
        {
            StartListChange();
            if (dataManager.EventRanking.ContainsDataInfinity(category_str, tense_str))
            {
                _InfinityChangeList();
            }
            else
            {
                SetSendParam();
                dataManager.SendEvent2Ranking(sendParam, () => _InfinityChangeList(), () => ShowNoData());
            }
        }

        private void _InfinityChangeList()
        {
            rankingList = dataManager.EventRanking.GetInfinityRankingList(category_str, tense_str);
            ChangeList();
        }


        /// <summary>
        /// Same flow as InitInfinity, keyed by ContainsDataSurvival and GetSurvivalRankingList.
        /// </summary>
        private void InitSurvival()
        {
            UpdateTitleLabel();

            survivalView.SetActive(true);
            infinityView.SetActive(false);
            timeAttackView.SetActive(false);

            UpdateRewardLabel();

            if (dataManager.EventRanking.ContainsDataSurvival(category_str, tense_str))
            {
                _InitSurvival();
            }
            else
            {
                SetSendParam();
                StartListChange();
                dataManager.SendEvent2Ranking(sendParam, () => _InitSurvival(), () => ShowNoData());
            }
        }

        /// <summary>
        /// Mirrors _InitInfinity for survival rows, including the page size cap and the dataPos
        /// result.
        /// </summary>
        private void _InitSurvival()
        {
            EndListChange();

            rankingList = dataManager.EventRanking.GetSurvivalRankingList(category_str, tense_str);
            if (rankingList == null)
            {
                noRankingData.Activate();
            }
            else
            {
                dataPos = 0;
                foreach (var data in rankingList)
                {
                    var column = GetColumn(currentList, dataPos, current.trans);
                    column.SetData(type, dataPos + 1, data, 0);
                    dataPos++;
                    if (dataPos >= maxColumnNum)
                    {
                        break;
                    }
                }


                Reposition();
                UpdatePageController();

                UpdateFrameColor();

                scrollBar.value = 0f;
            }
        }

        private void OnSurvivalCurrentDaily()
        {
            SurvivalCheckNewList(0, 0);
        }

        private void OnSurvivalCurrentWeekly()
        {
            SurvivalCheckNewList(1, 0);
        }

        private void OnSurvivalPastDaily()
        {
            SurvivalCheckNewList(0, 1);
        }

        private void OnSurvivalPastWeekly()
        {
            SurvivalCheckNewList(1, 1);
        }

        private void OnSurvivalPastTotal()
        {
            SurvivalCheckNewList(2, 1);
        }

        /// <summary>
        /// Same selection check as InfinityCheckNewList, but the reload queries the survival cache.
        /// </summary>
        bool SurvivalCheckNewList(int newCategory, int newTense)
        {
            if (category == newCategory && tense == newTense)
            {
                return false;
            }
            category = newCategory;
            tense = newTense;
            dataPos = 0;
            SurvivalChangeList();
            return true;
        }

        void SurvivalChangeList()
        {
            StartListChange();
            if (dataManager.EventRanking.ContainsDataSurvival(category_str, tense_str))
            {
                _SurvivalChangeList();
            }
            else
            {
                SetSendParam();
                dataManager.SendEvent2Ranking(sendParam, () => _SurvivalChangeList(), () => ShowNoData());
            }
        }

        private void _SurvivalChangeList()
        {
            rankingList = dataManager.EventRanking.GetSurvivalRankingList(category_str, tense_str);
            ChangeList();
        }

        /// <summary>
        /// Also sets the score column heading and the tile tint before the lookup, which is keyed
        /// by resolved tile count, kind and tense.
        /// </summary>
        private void InitTimeAttack()
        {
            UpdateTitleLabel();

            infinityView.SetActive(false);
            timeAttackView.SetActive(true);
            survivalView.SetActive(false);

            UpdateTimeAttackLabel();
            UpdateTimeAttackBackgroundColor();
            UpdateRewardLabel();

            if (dataManager.EventRanking.ContainsDataTimeAttack(resolvedTilesNum, kind_str, tense_str))
            {
                _InitTimeAttack();
            }
            else
            {
                SetSendParam();
                StartListChange();
                dataManager.SendEvent2Ranking(sendParam, () => _InitTimeAttack(), () => ShowNoData());
            }
        }

        /// <summary>
        /// Passes the kind field to each row's SetData, where the other modes pass 0; otherwise it
        /// builds the page like _InitInfinity.
        /// </summary>
        private void _InitTimeAttack()
        {
            EndListChange();

            rankingList = dataManager.EventRanking.GetTimeAttackRankingList(resolvedTilesNum, kind_str, tense_str);
            if (rankingList == null)
            {
                noRankingData.Activate();
            }
            else
            {
                dataPos = 0;
                foreach (var data in rankingList)
                {
                    var column = GetColumn(currentList, dataPos, current.trans);
                    column.SetData(type, dataPos + 1, data, kind);
                    dataPos++;
                    if (dataPos >= maxColumnNum)
                    {
                        break;
                    }
                }
                Reposition();
                UpdatePageController();

                UpdateFrameColor();

                scrollBar.value = 0f;
            }
        }

        /// <summary>
        /// Tile tabs pass indexes 0, 1 and 2 and keep kind and tense. The tint is refreshed even
        /// when the tab was already selected.
        /// </summary>
        private void OnTimeAttackTilesNum72()
        {
            TimeAttackCheckNewList(0, kind, tense);
            UpdateTimeAttackBackgroundColor();
        }

        private void OnTimeAttackTilesNum108()
        {
            TimeAttackCheckNewList(1, kind, tense);
            UpdateTimeAttackBackgroundColor();
        }

        private void OnTimeAttackTilesNum144()
        {
            TimeAttackCheckNewList(2, kind, tense);
            UpdateTimeAttackBackgroundColor();
        }

        /// <summary>
        /// Kind and tense tabs keep tiles_num as stored, which may still be the count passed to
        /// InitTimeAttack.
        /// </summary>
        private void OnTimeAttackCurrentTime()
        {
            TimeAttackCheckNewList(tiles_num, 0, 0);
        }

        private void OnTimeAttackCurrentScore()
        {
            TimeAttackCheckNewList(tiles_num, 1, 0);
        }
           
        private void OnTimeAttackPastTime()
        {
            TimeAttackCheckNewList(tiles_num, 0, 1);
        }

        private void OnTimeAttackPastScore()
        {
            TimeAttackCheckNewList(tiles_num, 1, 1);
        }

        /// <summary>
        /// Returns false without reloading when all three values match the stored ones.
        /// </summary>
        private bool TimeAttackCheckNewList(int newTiles_num, int newKind, int newTense)
        {
            if (tiles_num == newTiles_num && kind == newKind && tense == newTense)
            {
                return false;
            }

            tiles_num = newTiles_num;
            kind = newKind;
            tense = newTense;
            
            dataPos = 0;
            TimeAttackChangeList();
            return true;
        }

        private void TimeAttackChangeList()
        {
            StartListChange();

            if (dataManager.EventRanking.ContainsDataTimeAttack(resolvedTilesNum, kind_str, tense_str))
            {
                _TimeAttackChangeList();
            }
            else
            {
                SetSendParam();
                dataManager.SendEvent2Ranking(sendParam, () => _TimeAttackChangeList(), () => ShowNoData());
            }
        }

        private void _TimeAttackChangeList()
        {
            rankingList = dataManager.EventRanking.GetTimeAttackRankingList(resolvedTilesNum, kind_str, tense_str);
            ChangeList();
        }

        /// <summary>
        /// Only kinds 0 and 1 set a heading; any other kind leaves the label text unchanged.
        /// </summary>
        private void UpdateTimeAttackLabel()
        {
            if (kind == 0)
            {
                timeAttackScoreLabel.text = Localization.Get("best_time");
            }
            else if (kind == 1)
            {
                timeAttackScoreLabel.text = Localization.Get("total_score");
            }
        }

        /// <summary>
        /// Does nothing outside time attack. The color key is "TimeAttack_Tiles_" plus the resolved
        /// count, so a tiles_num of 108 passed to InitTimeAttack gives "TimeAttack_Tiles_108".
        /// </summary>
        private void UpdateTimeAttackBackgroundColor()
        {
            if (type.Equals("time_attack"))
            {
                backgroundSprite.spriteName = "muji";
                Color color = dataManager.ColorData.GetColor("TimeAttack_Tiles_" + resolvedTilesNum);
                // Keeps the alpha captured in Init so the tint changes only the hue.
                color.a = backgroundAlpha;
                backgroundSprite.color = color;
            }
        }

        /// <summary>
        /// Builds the page starting at dataPos with staggered fade-ins. Tab changes call it with
        /// dataPos at 0, OnNextPage calls it with dataPos at the end of the shown page, and
        /// OnPrevPage calls it after moving dataPos back. Afterwards dataPos is again the index
        /// just past the last row shown.
        /// </summary>
        private void ChangeList()
        {
            // No list: show the empty view and still refresh the tab highlight.
            if (rankingList == null)
            {
                ShowNoData();
                UpdateCurrentListButton();
                return;
            }

            current.Activate();
            prev.Activate();

            // If rows were on screen, they are copied into prev and faded out over the new rows,
            // and the title, heading and reward labels change only when that fade finishes. Coming
            // from the empty view there is nothing to fade, so the labels change at once.
            if (noRankingData.gameObject.activeSelf == false)
            {
                CopyToPrevList();

                prev.Fade(1f, 0f, fadeDuration, 0f, () =>
                {
                    UpdateTimeAttackLabel();
                    UpdateRewardLabel();
                    UpdateTitleLabel();
                    prev.Deactivate();
                    // Once prev is hidden, the scroll view is clamped and its scroll bars are
                    // recomputed for the new content.
                    scrollView.RestrictWithinBounds(true);
                    scrollView.UpdateScrollbars(true);
                });
            }
            else
            {
                noRankingData.Deactivate();
                UpdateTimeAttackLabel();
                UpdateRewardLabel();
                UpdateTitleLabel();
            }

            // Stops after one page even if the range below were longer.
            int stopPos = dataPos + maxColumnNum;
            // Each row waits a little longer than the one before, capped at fadeDelayMax. With the
            // defaults, row 0 waits 0.15 s, row 5 waits 0.2 s, and from row 10 on every row waits
            // 0.25 s.
            float fadeDelay = fadeDelayStart;
            TweenAlpha lastTween = null;
            int count = 0;
            // Takes at most maxColumnNum entries from dataPos; with 120 entries and dataPos 100,
            // that is 20 entries, ranks 101 to 120.
            foreach (var data in rankingList.GetRange(dataPos, Mathf.Min(rankingList.Count - dataPos, maxColumnNum)).ToArray())
            {
                // rankの設定
                var column = GetColumn(currentList, count, current.trans);
                // The rank comes from dataPos rather than count, so later pages show absolute
                // ranks while filling pool slots from 0.
                column.SetData(type, dataPos + 1, data, kind);

                lastTween = column.Fade(0f, 1f, fadeDuration, fadeDelay);

                fadeDelay = Mathf.Min(fadeDelayMax, fadeDelay + fadeDelayAdd);

                dataPos++;
                count++;

                if (dataPos >= stopPos)
                {
                    break;
                }
            }

            // アニメーション中じゃないやつを非表示にする
            foreach (var column in currentList)
            {
                // Hiding every pool row that is not animating removes rows left over from a longer
                // page.
                if (!column.isAnimation)
                {
                    column.Deactivate();
                }
            }

            Reposition();
            UpdatePageController();

            UpdateFrameColor();

            // Brings the scroll bar back, since ShowNoData fades it to 0.
            scrollBarRoot.Fade(1f, 0.2f);

            // Scrolls to the top over the same duration as the row fades.
            TweenScrollValue.Begin(scrollBar.gameObject, 0, fadeDuration);

            // lastTween is null when the range was empty, so no finish callback is attached.
            if (lastTween != null)
            {
                // Attached to the final row's tween, which has the largest delay, so EndListChange
                // runs once the staggered fades end.
                EventDelegate.Set(lastTween.onFinished, LambdaCallback.Create(lastTween.gameObject, () =>
                {
                    EndListChange();
                }, true).Exec);
            }

            UpdateCurrentListButton();
        }



        /// <summary>
        /// dataPos marks the end of the shown page, so going back one page means stepping back past
        /// both the current page and the one before it. With a page size of 50, a full page ending
        /// at 100 gives 100 - 100 = 0 and shows 1 to 50; a partial page ending at 120 gives 120 -
        /// 50 - 20 = 50 and shows 51 to 100. On the first page dataPos is at most 50, and nothing
        /// happens.
        /// </summary>
        private void OnPrevPage()
        {
            if (dataPos > maxColumnNum)
            {
                if (dataPos % maxColumnNum == 0)
                {
                    dataPos -= maxColumnNum * 2;
                }
                else
                {
                    dataPos -= maxColumnNum + (dataPos % maxColumnNum);
                }
                
                ChangeList();
            }
        }

        /// <summary>
        /// The next page starts at dataPos, so it is built only while entries remain after it.
        /// </summary>
        private void OnNextPage()
        {
            if (rankingList != null && dataPos < rankingList.Count)
            {
                ChangeList();
            }
        }

        /// <summary>
        /// Derives the range label and button states from dataPos and rankingList.Count. With 120
        /// entries and a page size of 50: dataPos 50 gives "1～50" with next on and prev off;
        /// dataPos 100 gives "51～100" with both on; dataPos 120 leaves a remainder of 20 and gives
        /// "101～120" with prev on and next off.
        /// </summary>
        private void UpdatePageController(bool animation = true)
        {
            bool prev = false;
            bool next = false;
            int fromRank = 1;
            int toRank = 1;
            // No list: placeholder text and both buttons off.
            if (rankingList == null)
            {
                pageLabel.text = "--";
            }
            else
            {
                // A single page covers everything, so the label runs from 1 to Count and neither
                // button is enabled.
                if (rankingList.Count <= maxColumnNum)
                {
                    toRank = rankingList.Count;
                }
                else
                {
                    int cmp = dataPos % maxColumnNum;
                    // A remainder of 0 means a full page, so a next page is offered; any other
                    // remainder means the last, partial page.
                    if (cmp == 0)
                    {
                        next = true;
                        fromRank = dataPos - maxColumnNum + 1;
                    }
                    else
                    {
                        fromRank = dataPos - cmp + 1;
                    }
                    toRank = dataPos;

                    if (dataPos > maxColumnNum)
                    {
                        prev = true;
                    }
                }
                pageLabel.text = string.Format("{0}～{1}{2}", fromRank, toRank, Localization.Get("ranking_2"));
            }

            ChangeEnablePageButton(prev, next, animation);
        }

        private void ChangeEnablePageButton(bool prev, bool next, bool animation = true)
        {
            prevPageButton.ChangeEnable(prev, animation);
            nextPageButton.ChangeEnable(next, animation);
        }

        /// <summary>
        /// Builds a localization key from the current selection. For infinity and survival it is
        /// category and tense joined by an underscore; for time attack it is a tense-and-kind key
        /// followed by the tile count in parentheses. Any other type clears the title.
        /// </summary>
        private void UpdateTitleLabel()
        {
            string titleLabel = null;
            string titleStr = string.Empty;
            string titleSubStr = string.Empty;

            if (type.Equals("infinity") || type.Equals("survival"))
            {
                titleLabel = string.Format("{0}_{1}", category_str, tense_str);
            }
            else if (type.Equals("time_attack"))
            {
                // Kind 0 maps to "daily" in the key, and any other kind maps to "score".
                titleLabel = string.Format("title_{0}_{1}_timeattack", tense_str, kind == 0 ? "daily" : "score");
                titleSubStr = string.Format("({0})", Localization.Get("tiles_num_" + resolvedTilesNum));
            }


            if (!string.IsNullOrEmpty(titleLabel))
            {
                Title = string.Format("{0}{1}{2}", titleStr, Localization.Get(titleLabel), titleSubStr);
            }
            else
            {
                Title = string.Empty;
            }
        }

        /// <summary>
        /// Highlights the top three only on the first page, where dataPos is at most maxColumnNum,
        /// so pool indexes 0 to 2 are ranks 1 to 3. Later pages use normalColor throughout.
        /// Inactive pooled rows are recolored too.
        /// </summary>
        private void UpdateFrameColor()
        {
            if (dataPos <= maxColumnNum)
            {
                for (int i = 0; i < currentList.Count; i++)
                {
                    currentList[i].SetFrameColor(i <= 2 ? topColor : normalColor);
                }
            }
            else
            {
                foreach (var column in currentList)
                {
                    column.SetFrameColor(normalColor);
                } 
            }
        }


        private void StartListChange()
        {
            
        }

        private void EndListChange()
        {
            
        }

        /// <summary>
        /// Returns the pooled row at index, cloning a new one into the pool when the pool is
        /// shorter. Callers ask for indexes in order from 0, so Add puts the new row at the
        /// requested index. The returned row is always activated.
        /// </summary>
        private Event2RankingColumn GetColumn(List<Event2RankingColumn> list, int index, Transform parent)
        {
            Event2RankingColumn column = null;
            if (list.Count <= index)
            {
                column = CreateColumn(parent);
                list.Add(column);
            }
            else
            {
                column = list[index];
            }

            column.Activate();

            return column;
        }

        /// <summary>
        /// Clones the template for the current type and parents the clone under the given list
        /// root.
        /// </summary>
        private Event2RankingColumn CreateColumn(Transform parent)
        {
            GameObject baseColumnObj = null;

            if (type.Equals("infinity"))
            {
                baseColumnObj = baseColumnInfinity.gameObject;
            }
            else if (type.Equals("time_attack"))
            {
                baseColumnObj = baseColumnTimeAttack.gameObject;
            }
            else if (type.Equals("survival"))
            {
                baseColumnObj = baseColumnSurvival.gameObject;
            }

            Event2RankingColumn column = baseColumnObj.DuplicateGameObject<Event2RankingColumn>();
            column.trans.parent = parent;
            return column;
        }
        
        /// <summary>
        /// Turns prev into a snapshot of current so the old page can fade out while current is
        /// refilled. Earlier prev rows are hidden first; then each current row's data, local
        /// position, frame color and active state are copied to the prev row at the same index.
        /// </summary>
        private void CopyToPrevList()
        {
            foreach (var column in prevList)
            {
                column.Deactivate();
            }

            int count = 0;
            foreach (var column in currentList)
            {
                var prevColumn = GetColumn(prevList, count, prev.trans);
                prevColumn.SetData(type, column.rank, column.data, column.kind);
                prevColumn.lpos = column.lpos;
                prevColumn.SetFrameColor(column.GetFrameColor());
                prevColumn.gameObject.SetActive(column.gameObject.activeSelf);
                count++;
            }
        }

        /// <summary>
        /// Lays out both grids, then resets widget depths from the popup root and updates the depth
        /// of each pooled row in both lists.
        /// </summary>
        private void Reposition()
        {
            currentGrid.Reposition();
            prevGrid.Reposition();

            UIWidget_DepthController.SetRootDepth(gameObject);

            if (currentList.Count > 0)
            {
                foreach (var column in currentList)
                {
                    column.UpdateDepth();
                }
            }

            if (prevList.Count > 0)
            {
                foreach (var column in prevList)
                {
                    column.UpdateDepth();
                }
            }
        }

        /// <summary>
        /// Builds the reward table for the current selection from dataManager.EventList. Infinity
        /// and survival use category_str as the pattern; time attack uses "time_attack_" plus
        /// kind_str with the fixed pattern "today". A missing key or an empty list clears the label
        /// and returns before numberLabel is touched.
        /// </summary>
        private void UpdateRewardLabel()
        {
            string type_str = null;
            string pattern = null;
            if (type.Equals("survival"))
            {
                type_str = "survival";
                pattern = category_str;
            }
            else if (type.Equals("infinity"))
            {
                type_str = "infinity";
                pattern = category_str;
            }
            else if (type.Equals("time_attack"))
            {
                type_str = "time_attack_" + kind_str;
                pattern = "today";
            }

            if (string.IsNullOrEmpty(type_str) || string.IsNullOrEmpty(pattern))
            {
                Debug.Log("Get reward list failed.");
                rewardLabel.text = string.Empty;
                return;
            }

            var list = dataManager.EventList.GetRewardList(id, type_str, pattern);

            if (list == null || list.Count == 0)
            {
                Debug.Log("Get reward list failed.");
                rewardLabel.text = string.Empty;
                return;
            }

            string txt = string.Empty;
            int fromRank = 1;

            // Tiers are read in list order, and each border_ranking closes a tier that starts one
            // after the previous border. For borders 1, 3 and 10, the lines cover rank 1, ranks 2
            // to 3 and ranks 4 to 10.
            foreach (var rank in list)
            {
                // A tier of exactly one rank shows a single number, indented with spaces to line
                // up with the range lines.
                if (rank.border_ranking == fromRank)
                {
                    txt += string.Format("        　{0}{1} : {2}×{3}\n", GetPaddingNum(rank.border_ranking, 4, "  "),
                        Localization.Get("ranking_2"), PresentUtil.GetItemName(rank.item_id), GetPaddingNum(rank.quantity, 2, string.Empty));
                }
                else
                {
                    txt += string.Format("{0}～{1}{2} : {3}×{4}\n", GetPaddingNum(fromRank, 4, "  "), GetPaddingNum(rank.border_ranking, 4, "  "),
                        Localization.Get("ranking_2"), PresentUtil.GetItemName(rank.item_id), GetPaddingNum(rank.quantity, 2, string.Empty));
                }

                // The next tier starts right after this border.
                fromRank = rank.border_ranking + 1;
            }

            rewardLabel.text = txt;

            // The final tier's border is taken as the best rank that still earns a reward. The
            // list is known to be non-empty here.
            maxRanking = list[list.Count - 1].border_ranking;
            numberLabel.text = "Best" + maxRanking.ToString();
        }


        /// <summary>
        /// Pads num to digit places, replacing each leading zero with padding and always keeping
        /// the final digit. For 7 with width 4 and two spaces, "0007" becomes three paddings
        /// followed by "7"; for 0 the last "0" is kept. A number with more digits than the width
        /// has no leading zeros and comes back unchanged.
        /// </summary>
        string GetPaddingNum(int num, int digit, string padding = " ")
        {
            // A width of zero or less returns null.
            if (digit <= 0)
            {
                return null;
            }

            string origin = num.ToString("D" + digit.ToString());
            string res = string.Empty;
            bool isZero = true;
            for (int i = 0; i < origin.Length - 1; i++)
            {
                string o = origin[i].ToString();
                if (isZero && o.Equals("0"))
                {
                    res += padding;
                }
                else
                {
                    isZero = false;
                    res += o;
                }
            }

            res += origin[origin.Length - 1].ToString();

            return res;
        }


        /// <summary>
        /// Empty-state path for request failures and for a null list in ChangeList. It hides both
        /// row lists, fades the scroll bar out, and refreshes the labels and page controls.
        /// </summary>
        void ShowNoData()
        {
            current.Deactivate();
            prev.Deactivate();

            noRankingData.Activate();

            scrollBarRoot.Fade(0f, 0.2f);

            EndListChange();

            UpdateTitleLabel();
            UpdateTimeAttackLabel();
            UpdateRewardLabel();

            UpdatePageController();
        }

        /// <summary>
        /// Highlights the tab for the stored selection. Infinity and survival both use
        /// infinityTabButtons with index category + tense * 2, so the five tab pairs map to 0
        /// through 4 in handler order. Time attack uses kind + tense * 2, which gives 0 to 3.
        /// </summary>
        private void UpdateCurrentListButton()
        {
            if (type.Equals("infinity"))
            {
                for (int i = 0; i < infinityTabButtons.Length; i++)
                {
                    UISprite sprite = (UISprite)infinityTabButtons[i].widget;
                    if (sprite)
                    {
                        sprite.spriteName = i == category + tense * 2 ? activeSpriteName : deactiveSpriteName;
                    }
                }
            }
            else if (type.Equals("survival"))
            {
                for (int i = 0; i < infinityTabButtons.Length; i++)
                {
                    UISprite sprite = (UISprite)infinityTabButtons[i].widget;
                    if (sprite)
                    {
                        sprite.spriteName = i == category + tense * 2 ? activeSpriteName : deactiveSpriteName;
                    }
                }
            }
            else if (type.Equals("time_attack"))
            {
                for (int i = 0; i < timeAttackTabButtons.Length; i++)
                {
                    UISprite sprite = (UISprite)timeAttackTabButtons[i].widget;
                    if (sprite)
                    {
                        sprite.spriteName = i == kind + tense * 2 ? activeSpriteName : deactiveSpriteName;
                    }
                }
                // tiles_num may hold a count or an index. A count found in
                // EVENT_TIME_ATTACK_TILES_NUM becomes its index, and any other value is used as
                // the index directly.
                int currentNum = tiles_num;
                for (int i = 0; i < Consts.EVENT_TIME_ATTACK_TILES_NUM.Length; i++)
                {
                    if (currentNum == Consts.EVENT_TIME_ATTACK_TILES_NUM[i])
                    {
                        currentNum = i;
                        break;
                    }
                }
                for (int i = 0; i < timeAttackTilesButtons.Length; i++)
                {
                    UISprite sprite = (UISprite)timeAttackTilesButtons[i].widget;
                    if (sprite)
                    {
                        sprite.spriteName = i == currentNum ? activeSpriteName : deactiveSpriteName;
                    }
                }
            }
        }
    }
}
