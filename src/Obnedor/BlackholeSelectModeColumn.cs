/*
 * One card in the black-hole mode list, built from an Event2Data. Init looks up the asset entry
 * whose Type matches the event type and uses it to set the title, thumbnail and help text. It then
 * picks a timer-text updater by event type, records whether the event version equals EventInfo's
 * current version, and localizes the labels. Update reruns the chosen updater every frame. The
 * Ranking and Detail handlers pass the event data to delegates set by the owner. Try does the same
 * only when the versions match; otherwise it shows an outdated-version popup.
 * BlackholeSelectModeColumnData is the serializable entry for each type.
 */
using UnityEngine;

namespace Obnedor
{
    public class BlackholeSelectModeColumn : UIBase
    {
        public delegate void OnSelectionButton(Event2Data eventData);


        private CommonManager _commonManager;
        private DataManager _dataManager;


        [SerializeField]
        UISprite modeTitleSprite;
        [SerializeField]
        UISprite thumbnailSprite;
        [SerializeField]
        UILabel discriptionLabel;
        [SerializeField]
        UILabel timerLabel;

        [SerializeField]
        Vector2 rect = new Vector2(32, 32);

        [SerializeField]
        UILocalize2[] localizeList;


        [SerializeField]
        BlackholeSelectModeColumnData[] assetData;


        public OnSelectionButton onSelectionTry;
        public OnSelectionButton onSelectionRanking;
        public OnSelectionButton onSelectionDetail;

        Event2Data eventData;
        System.Action onTimerUpdate;

        bool eventEnable;


        /// <summary>
        /// Fetched lazily on first access and then cached. dataManager depends on it.
        /// </summary>
        protected CommonManager commonManager {
            get {
                if (_commonManager == null)
                {
                    _commonManager = CommonManager.GetInstance();
                }
                return _commonManager;
            }
            private set
            {
                _commonManager = value;
            }
        }

        protected DataManager dataManager {
            get
            {
                if (_dataManager == null)
                {
                    _dataManager = commonManager.GetOptionManager<DataManager>();
                }

                return _dataManager;
            }
        }





        public void Init( Event2Data eventData ) {
            this.eventData = eventData;

            // This local hides the field of the same name. It is null when no entry matches, and
            // then the sprites and text keep their prefab values.
            var assetData = GetAssetData();
            if( assetData != null ) {
                modeTitleSprite.spriteName = assetData.TitleSpriteName;
                thumbnailSprite.spriteName = assetData.ThumbnailSpriteName;
                discriptionLabel.text = Localization.Get( assetData.MiniHelpKey );
            }

            // Only "infinity" and "time_attack" get an updater. For any other type onTimerUpdate
            // stays null and the timer label is never written. A null type throws here.
            if( eventData.type.Equals( "infinity" ) ) {
                onTimerUpdate = TimerUpdateInfinity;
            } else if ( eventData.type.Equals( "time_attack" ) ) {
                onTimerUpdate = TimerUpdateTimeAttack;
            }


          


            // Compared as exact strings. This flag alone decides whether OnTry forwards the
            // selection or shows the outdated popup.
            eventEnable = EventInfo.Instance.EventVersion.Equals(eventData.version);




            if (localizeList != null && localizeList.Length > 0)
            {
                foreach (var localize in localizeList)
                {
                    localize.OnLocalize();
                }
            }

            // The label is filled immediately so it is not blank until the first Update.
            OnTimerUpdate();
        }

        BlackholeSelectModeColumnData GetAssetData() {

            // The first matching entry wins, so with duplicate Types the order in the inspector
            // array decides.
            foreach( var assetData in assetData ) {
                if( eventData.type.Equals( assetData.Type ) ) {
                    return assetData;
                }
            }

            return null;

        }





        /// <summary>
        /// Returns the inspector-set rect; nothing here measures the widgets.
        /// </summary>
        public Vector2 GetSize() {
            return rect;
        }



        void OnTry() {

            if (eventEnable)
            {
                if (onSelectionTry != null)
                {
                    onSelectionTry(eventData);
                }
            }
            else
            {
                // In this branch onSelectionTry is not called; the player only sees the version
                // popup.
                SimplePopup popup = PopupUtil.CreatePopup<SimplePopup>(true, true);

                popup.Title = Localization.Get("event_version_old_popup_title");
                popup.Body = Localization.Get("event_version_old_popup_body");
            }
        }

        void OnRanking() {
            if( onSelectionRanking != null ) {
                onSelectionRanking( eventData );
            }

        }

        void OnDetail() {
            if( onSelectionDetail != null ) {
                onSelectionDetail( eventData );
            }
        }



        void TimerUpdateInfinity() {

            // The localized format string receives the current wait time as its {0} argument.
            timerLabel.text = string.Format( Localization.Get( "bh_select_timer_label_infinity" ), commonManager.BlackholePlayWaitTime );

        }

        void TimerUpdateSurvival() {
            timerLabel.text = string.Format( Localization.Get( "bh_select_timer_label_survival" ), commonManager.SurvivalPlayWaitTime );
        }

        
        void TimerUpdateTimeAttack() {
            // The limit is computed from the current clock time, which is why Update keeps
            // refreshing this text.
            timerLabel.text = string.Format( Localization.Get( "bh_select_timer_label_time_attack" ), BlackholeUtil.GetTimeAttackRankingLimit( commonManager.watch.Now ) );
        }


        public void OnTimerUpdate() {
            if( onTimerUpdate != null ) {
                onTimerUpdate();
            }
        }

        /// <summary>
        /// Rewrites the label text every frame while the column is enabled.
        /// </summary>
        void Update() {
            OnTimerUpdate();
        }

    }


    /// <summary>
    /// Serializable so the list can be edited in the inspector. Type is matched against the event
    /// type with case-sensitive string equality.
    /// </summary>
    [System.Serializable]
    public class BlackholeSelectModeColumnData
    {
        public string Type;
        public string TitleSpriteName;
        public string ThumbnailSpriteName;
        public string DiscriptionKey;

        public string MiniHelpKey;
    }
}
