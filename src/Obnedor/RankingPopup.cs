/*
 * Shows an event's ranking in daily, weekly and total categories with current and past tenses, ten
 * entries per page. Setting EventData wires the open handler and the page buttons. Each tab click
 * goes through GetRankinglist, which either requests the ranking from the server and saves it, or
 * reads the saved file. Both paths end in the CreateList coroutine, which rebuilds the page's
 * frames with tied scores sharing a rank. isPushButton blocks a second action until a list build
 * or the missing-file path ends, and isFinishCreateList blocks tab and page input while frames are
 * being built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Renvotor;

namespace Obnedor
{
    /// <summary>
    /// ランキングポップアップ.
    /// </summary>
    public class RankingPopup : SimplePopup
    {
        //タブ
        [Serializable]
        class Tabs
        {
            /// <summary>
            /// The five tab sprites, in the order ChangeButtonSprite's arrays list them.
            /// </summary>
            public UISprite dailyCurrent;
            public UISprite weeklyCurrent;
            public UISprite dailyPast;
            public UISprite weeklyPast;
            public UISprite totalPast;
        };

        // ランキングフレームプレハブパス
        private const string FRAME_PREFAB_PATH = "Prefabs/UI/ViewParts/RankingFrame";

        [SerializeField]
        private Tabs tabs;

        [SerializeField]
        private UIScrollView scrollView;
        [SerializeField]
        private UIGrid grid;
        [SerializeField]
        private UILabel numberLabel;
        [SerializeField]
        private UILabel rewardLabel;

        [SerializeField]
        private EventRankingPageView pageView;

        [SerializeField]
        private GameObject titleObject;

        private List<RankingFrame> list = new List<RankingFrame>();

        /// <summary>
        /// Starts true so the first tab or page tap is not blocked before any list exists;
        /// CreateList sets it false while building.
        /// </summary>
        private bool isFinishCreateList = true;
        private bool isPushButton = false;
        /// <summary>
        /// Minutes between server requests for a current-tense ranking; CreateList also uses this
        /// value as the number of entries per page.
        /// </summary>
        public const int UPDATE_INTERVAL_MINUTE = 10;

        /// <summary>
        /// Category and tense of the shown ranking, kept so the page buttons reload the same file.
        /// </summary>
        private string currentCategory;
        private string currentTense;

        //EventScene3の時にセットされるデータ
        private EventList.EventData eventData;

        private EventRanking eventRanking;

        public EventList.EventData EventData
        {
            get
            {
                return eventData;
            }

            // The setter also installs the open handler and page button handlers, so it must be
            // assigned before the popup finishes opening.
            set
            {
                eventData = value;

                OnOpenFinish = () =>
                {
                    if (Renvotor.DebugTool.IS_COMMUNICATION)
                    {
                        // The daily current tab is shown first.
                        GetRankinglist("daily", "current");
                        ChangeButtonSprite("daily", "current");
                        this.SetTitle();
                    }
                    else
                    {
                        eventRanking = new EventRanking();
                        // Started by name so GetRankinglist can stop it with
                        // StopCoroutine("CreateList").
                        StartCoroutine("CreateList");
                    }
                };

                pageView.OnClickLeftButton = (isNext) =>
                {
                    //２重処理防止
                    if (isPushButton)
                    {
                        return;
                    }
                    //クラッシュ対策
                    if (!isFinishCreateList)
                    {
                        return;
                    }
                    //ページが存在し、
                    if (isNext)
                    {
                        // Reloads without resetting the page count; CreateList then picks entries
                        // from pageView.CurrentPage. When isNext is false nothing happens.
                        ReadRankingFile(currentCategory, currentTense, false);
                    }
                };

                pageView.OnClickRightButton = (isNext) =>
                {
                    //２重処理防止
                    if (isPushButton)
                    {
                        return;
                    }
                    //クラッシュ対策
                    if (!isFinishCreateList)
                    {
                        return;
                    }
                    //ページが存在し、
                    if (isNext)
                    {
                        // Handled the same way as the left button.
                        ReadRankingFile(currentCategory, currentTense, false);
                    }
                };
            }
        }

        private void GetRankinglist(string category, string tense)
        {
            currentCategory = category;
            currentTense = tense;

            // Stops a build still running for the previous tab, so two builds do not add frames to
            // the same grid; this works because every CreateList start in this class is by name.
            StopCoroutine("CreateList");

            //PastRankingの場合は通信を行う
            bool isCommunication = false;
            // For past rankings the decision comes from a stored per-category flag, read before
            // this call sets it to true.
            if (tense == "past")
            {
                //PastRankingの場合は起動時通信を行う
                //このイベント起動時最初の通信かどうかのフラグ
                isCommunication = PlayerPrefsManager.IsCommunicationRanking(category);
                PlayerPrefsManager.SetCommunicationRankingFlg(category, true);//互換性の為ここで呼ぶ
            }
            else
            {
                // For current rankings a request is made only once the refresh interval has
                // passed.
                isCommunication = IsProgressGetRankingTime(category);
            }

            if (isCommunication)
            {
                // initPage is true so the page view is reset for the new category.
                SendRankinglist(category, tense, true);
            }
            else
            {
                ReadRankingFile(category, tense, true);
            }
        }

        /// <summary>
        /// Loads the saved ranking for the category and tense and rebuilds the list; initPage
        /// resets the page view to the loaded entry count, which tab changes ask for and page moves
        /// do not.
        /// </summary>
        private void ReadRankingFile(string category, string tense, bool initPage = false)
        {
            try
            {
                rewardLabel.text = GetRewardText(category);

                eventRanking = new EventRanking();
                // A FileNotFoundException from this read is handled below.
                eventRanking.ReadData(EventData.id, category, tense);

                if (initPage)
                {
                    // The page reset comes after the read, so the page count comes from the loaded
                    // entries.
                    this.InitRankingPage(category);
                }

                StartCoroutine("CreateList");
            }
            catch (FileNotFoundException)
            {
                // With no file, the page view is reset, the frames are cleared and the button lock
                // is released, then a notice popup is shown; CreateList is not started.
                this.InitRankingPage(category);
                this.ClearList();
                isPushButton = false;


                SimplePopup popup = PopupUtil.CreatePopup<SimplePopup>();
                popup.Title = Localization.Get("popup_info_title");
                popup.Body = Localization.Get("tutorial_finish_title");
                popup.SpacingY = 14;
                popup.OnCloseFinish = () =>
                {
                };
            }
        }

        /// <summary>
        /// Passes the entry count to pageView.Reset, or 0 when no ranking has been loaded.
        /// </summary>
        private void InitRankingPage(string category)
        {
            int totalPage = 0;
            if (eventRanking != null)
            {
                totalPage = eventRanking.RankingList.Count;
            }

            pageView.Reset(category, totalPage);
        }

        /// <summary>
        /// Returns true once the stored stamp for the category plus UPDATE_INTERVAL_MINUTE has
        /// passed, and then stores the current time. For a stamp at 12:00:00, a call at 12:05
        /// returns false, and a call at 12:10:01 returns true and moves the stamp to 12:10:01.
        /// </summary>
        private bool IsProgressGetRankingTime(string category)
        {
            bool isOverTime = false;
            string time = PlayerPrefsManager.GetRankingTime(category);

            DateTime overTime = DateUtil.ParseExact(time, "yyyyMMddHHmmss", System.Globalization.DateTimeFormatInfo.InvariantInfo);
            overTime = overTime.AddMinutes(UPDATE_INTERVAL_MINUTE);//10分加算し制限時間を作る

            // Must be strictly later; a call exactly at the limit still reads the file.
            if (DateUtil.Now.CompareTo(overTime) > 0)
            {
                isOverTime = true;//制限時間を過ぎた
                PlayerPrefsManager.SetRankingTime(category, DateUtil.Now.ToString("yyyyMMddHHmmss"));
            }

            return isOverTime;
        }

        /// <summary>
        /// Builds frames for the current page one per frame tick, with the page buttons locked and
        /// isFinishCreateList false until done. At the end it clears isPushButton, which frees the
        /// tab and close buttons.
        /// </summary>
        private IEnumerator CreateList()
        {
            isFinishCreateList = false;

            //ページ移動ボタンロック
            pageView.ButtonLock = true;

            //ランキングリスト初期化
            ClearList();

            //スクロールビューの位置を初期化させるため
            scrollView.ResetPosition();


            // With 10 entries per page, page 3 starts at index 20 and shows indices 20 to 29.
            int startPos = (pageView.CurrentPage - 1) * UPDATE_INTERVAL_MINUTE;
            // same holds the rank shared by a run of equal scores. Before the loop it is walked
            // back from rank startPos to the first rank of any tie that spans the previous page's
            // last entry, so a tie continuing across a page boundary keeps its rank. Example:
            // ranks 8 to 11 tie and page 2 starts at 10, so same goes 10, 9, 8 and index 10 is
            // shown as rank 8.
            int same = Math.Max(startPos, 1);
            // The upper bound keeps the index checks inside the list when the page starts past its
            // end.
            while (same > 1 && same <= eventRanking.RankingList.Count
                && eventRanking.RankingList[same - 1].bestScore == eventRanking.RankingList[same - 2].bestScore)
            {
                --same;
            }
            for (int i = startPos; i < eventRanking.RankingList.Count; ++i)
            {
                // Stops after UPDATE_INTERVAL_MINUTE entries, the end of the page.
                if (i >= startPos + UPDATE_INTERVAL_MINUTE)
                {
                    break;
                }

                // Yields one frame per entry so the list fills gradually.
                yield return new WaitForSeconds(0);

                EventRanking.RankingData data = eventRanking.RankingList[i];

                // The rank is the 1-based position unless the score equals the previous entry's,
                // in which case the tie's first rank is reused; a new score makes its own position
                // the new same. Scores 90, 80, 80, 70 give ranks 1, 2, 2, 4.
                int number = i + 1;
                if (i > 0)
                {
                    EventRanking.RankingData prev = eventRanking.RankingList[i - 1];
                    if (data.bestScore == prev.bestScore)
                    {
                        number = same;
                    }
                    else
                    {
                        same = number;
                    }
                }

                list.Add(CreateFrame(number, data));
                grid.Reposition();
            }

            //ページ移動ボタンロック解除
            pageView.ButtonLock = false;

            // Both flags are released only here, when the build runs to the end.
            isFinishCreateList = true;
            isPushButton = false;
        }

        /// <summary>
        /// ランキングフレームの破棄.
        /// </summary>
        private void ClearList()
        {
            for (int i = 0; i < list.Count; i++)
            {
                Destroy(list[i].gameObject);
            }

            list.Clear();

            // The scrollbars update one frame later because Destroy removes the frames only at the
            // end of the current frame.
            StartCoroutine(this.UpdateScrollbars());
        }

        private IEnumerator UpdateScrollbars()
        {
            yield return new WaitForSeconds(0);
            scrollView.UpdateScrollbars();
        }

        /// <summary>
        /// フレームの作成.
        /// </summary>
        /// <returns>The frame.</returns>
        /// <param name="number">Number.</param>
        /// <param name="data">Ranking data.</param>
        private RankingFrame CreateFrame(int number, EventRanking.RankingData data)
        {
            RankingFrame frame = ShanghaiTools.CreateFromResourcePrefabInParent<RankingFrame>(FRAME_PREFAB_PATH, grid.gameObject);
            frame.UpdateView(number, data);

            return frame;
        }

        /// <summary>
        /// 報酬の文言を取得
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        private string GetRewardText(string category)
        {
            //報酬テキストの作成
            // 1位:初級者面解放キー1個
            // 2位以下:クリスタル5個
            // 26位以下:クリスタル1個
            string rewardText = string.Empty;
            // Each reward covers the ranks from startRank up to its border_ranking. When the
            // border equals startRank it gets a single-rank line, otherwise a range line. Borders
            // 1 and 25 give a line for rank 1 and a line for ranks 2 to 25, and the next reward
            // starts at 26.
            int startRank = 1;
            foreach (EventList.Reward reward in EventData.rewardList[category])
            {
                string text = string.Empty;
                if (startRank == reward.border_ranking)
                {
                    text = string.Format("{0} : {1}×{2}\n", string.Format(Localization.Get("ranking_1"), startRank), PresentUtil.GetItemName(reward.item_id), reward.quantity);
                }
                else
                {
                    text = string.Format("{0}〜{1} : {2}×{3}\n", startRank, string.Format(Localization.Get("ranking_1"), reward.border_ranking), PresentUtil.GetItemName(reward.item_id), reward.quantity);
                }
                rewardText += text;

                startRank = reward.border_ranking + 1;
            }

            // Drops the newline after the last line.
            rewardText = rewardText.Trim('\n');
            return rewardText;
        }

        /// <summary>
        /// タイトルテキストを現在の状態とワールド名で更新する.
        /// </summary>
        private void SetTitle()
        {
            // The title's localization key is the category and tense joined by an underscore, such
            // as "daily_current".
            Title = Localization.Get(currentCategory + "_" + currentTense);

            //1位?？位を更新
            if (currentCategory == "daily")
            {
                // Daily rankings use the Best100 label and all other categories Best1000.
                numberLabel.text = "Best100";
            }
            else
            {
                numberLabel.text = "Best1000";
            }

            //テキストの幅から真ん中の座標を計算
            int titleTextWidth = (int)titleLabel.printedSize.x;
            int numberTextWidth = (int)numberLabel.printedSize.x;
            // changePosX works out to half the difference of the two widths. A 200-wide title and
            // an 80-wide number label give middle 140 and an offset of 60.
            int middle = (titleTextWidth + numberTextWidth) / 2;

            //titleLabelの横幅に1位?？位のwidth半分を足す ★重要//
            int changePosX = middle - numberTextWidth;

            // Only the x position of the title object changes.
            titleObject.transform.localPosition = new Vector3(changePosX, 0, 0);
        }

        /// <summary>
        /// 現在のデイリーボタンを押した時の処理
        /// </summary>
        private void OnClickCurrentDailyButton()
        {
            //２重処理防止
            if (isPushButton)
            {
                return;
            }
            //クラッシュ対策
            if (!isFinishCreateList)
            {
                return;
            }
            // Cleared when CreateList ends or when the missing-file path runs.
            isPushButton = true;


            // The title and tab sprites change right away, before any request finishes.
            GetRankinglist("daily", "current");
            ChangeButtonSprite("daily", "current");
            this.SetTitle();
        }

        /// <summary>
        /// 現在のウィークリーボタンを押した時の処理
        /// </summary>
        private void OnClickCurrentWeeklyButton()
        {
            //２重処理防止
            if (isPushButton)
            {
                return;
            }
            //クラッシュ対策
            if (!isFinishCreateList)
            {
                return;
            }
            // The same guard and flag rules as the daily tab apply to every tab handler.
            isPushButton = true;


            GetRankinglist("weekly", "current");
            ChangeButtonSprite("weekly", "current");
            this.SetTitle();
        }

        /// <summary>
        /// 過去のデイリーボタンを押した時の処理
        /// </summary>
        private void OnClickPastDailyButton()
        {
            //２重処理防止
            if (isPushButton)
            {
                return;
            }
            //クラッシュ対策
            if (!isFinishCreateList)
            {
                return;
            }
            isPushButton = true;


            GetRankinglist("daily", "past");
            ChangeButtonSprite("daily", "past");
            this.SetTitle();
        }

        /// <summary>
        /// 過去のウィークリーボタンを押した時の処理
        /// </summary>
        private void OnClickPastWeeklyButton()
        {
            //２重処理防止
            if (isPushButton)
            {
                return;
            }
            //クラッシュ対策
            if (!isFinishCreateList)
            {
                return;
            }
            isPushButton = true;


            GetRankinglist("weekly", "past");
            ChangeButtonSprite("weekly", "past");
            this.SetTitle();
        }

        /// <summary>
        /// Opens the past total ranking.
        /// </summary>
        private void OnClickPastWeeklyTotalButton()
        {
            //２重処理防止
            if (isPushButton)
            {
                return;
            }
            //クラッシュ対策
            if (!isFinishCreateList)
            {
                return;
            }
            isPushButton = true;


            GetRankinglist("total", "past");
            ChangeButtonSprite("total", "past");
            this.SetTitle();
        }

        /// <summary>
        /// 閉じる処理.
        /// </summary>
        public override void OnClose()
        {
            //２重処理防止
            if (isPushButton)
            {
                return;
            }

            // Closing checks only isPushButton, not isFinishCreateList.
            base.OnClose();
        }

        /// <summary>
        /// タブの色を更新
        /// </summary>
        /// <param name="category"></param>
        /// <param name="tense"></param>
        private void ChangeButtonSprite(string category, string tense)
        {
            // Three parallel arrays: index i pairs a category, a tense and its tab sprite.
            string[] tabNames = new string[] { "daily", "weekly", "daily", "weekly", "total" };
            string[] tenseNames = new string[] { "current", "current", "past", "past", "past" };
            UISprite[] currentTabs = new UISprite[] { tabs.dailyCurrent, tabs.weeklyCurrent, tabs.dailyPast, tabs.weeklyPast, tabs.totalPast };

            for (int i = 0; i < tabNames.Length; ++i)
            {
                // Every tab is first reset to the unselected sprite so the previous choice is
                // cleared.
                currentTabs[i].spriteName = "window_frame_button_2";
            }

            for (int i = 0; i < tabNames.Length; ++i)
            {
                // Only the tab matching both category and tense gets the selected sprite; a pair
                // with no match leaves all tabs unselected.
                if (category == tabNames[i] && tense == tenseNames[i])
                {
                    currentTabs[i].spriteName = "window_frame_button";
                }
            }
        }

        /// <summary>
        /// 3.ランキング要求
        /// </summary>
        /// <param name="category">カテゴリ</param>
        /// <param name="tense">時制</param>
        private void SendRankinglist(string category, string tense, bool initPage = false)
        {
            Indicator.Show();
            // On timeout the retry popup calls this method with the same arguments.
            Indicator.SetCallback(() =>
            {
                Indicator.OpenTimeOutPopup(true, () =>
                {
                    this.SendRankinglist(category, tense, initPage);
                });
            });

            //開発時のみ使用
            if (CommonManager.GetInstance().type == Renvotor.DebugTool.ConnectionType.RankingPopup_SendRankinglist)
            {
                CommunicationUtil.isDebug = true;
            }

            // The event id, category and tense are sent through CommunicationUtil.CreateParam.
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                {"id",		EventData.id	},
                {"category",category},
                {"tense",   tense}
            };

            CommunicationUtil.EventRanking(result =>
            {
                try
                {
                    // A reply that parses goes straight to saving and display.
                    eventRanking = new EventRanking(result);
                    this.FinishRankinglist(category, tense, initPage);
                }
                catch (System.ArgumentException e)
                {
                    DeviceConsole.Log("-SH-:Exception " + e);
                    try
                    {
                        // For response code "2000" an empty ranking is saved and shown instead of
                        // an error popup; any other code, or a failure in this check, shows a
                        // communication error with retry.
                        if (result.responseCode == "2000")
                        {
                            eventRanking = new EventRanking();
                            this.FinishRankinglist(category, tense, initPage);
                        }
                        else
                        {
                            PopupUtil.CommunicationError(result, true, () => this.SendRankinglist(category, tense, initPage));
                        }
                    }
                    catch (System.Exception e2)
                    {
                        DeviceConsole.Log("-SH-:Exception " + e2);
                        PopupUtil.CommunicationError(result, true, () => this.SendRankinglist(category, tense, initPage));
                    }
                }
                catch (System.Exception e)
                {
                    DeviceConsole.Log("-SH-:Exception " + e);
                    PopupUtil.CommunicationError(result, true, () => this.SendRankinglist(category, tense, initPage));
                }

                // Runs after success and after any caught failure.
                Indicator.Stop();

            }, CommunicationUtil.CreateParam(param));
        }

        /// <summary>
        /// ランキング通信成功後の処理
        /// </summary>
        /// <param name="category"></param>
        /// <param name="tense"></param>
        /// <param name="initPage"></param>
        private void FinishRankinglist(string category, string tense, bool initPage)
        {
            //データを保存
            eventRanking.WriteData(EventData.id, category, tense);

            // The file written just above lets page moves, and tab changes within the refresh
            // interval, read this ranking through ReadRankingFile.
            if (initPage)
            {
                //ランキングページの初期化
                this.InitRankingPage(category);
            }

            // Started by name, like every CreateList start in this class, so a later tab change
            // can stop it.
            StartCoroutine("CreateList");

            //報酬を更新
            rewardLabel.text = GetRewardText(category);
        }
    }
}
