/*
 * A button that slides in and fades to start an ad. Init sets the localized label, lets the
 * UIAnchor position it once, then parks it 64 units lower and transparent. Show moves it back to
 * zero while fading in, optionally after a delay. Hide slides down, fades out and destroys it.
 * Both OnClose and OnWatching end in Hide.
 */
using UnityEngine;


namespace Obnedor {
    public class AdVideoStartButton : UIBase {



        [SerializeField]
        UIAnchor anchor;

        [SerializeField]
        UILabel watchButtonLabel;


        public System.Action onWatching;

        /// <summary>
        /// コールバックが一回だけ呼ばれるように制御するフラグ
        /// </summary>
        bool isCallback;



        public void Init() {

            var message = "ad_watch_video_recover_stamina";

            watchButtonLabel.text = Localization.Get( message );

            // ly is set to 0 before the anchor runs and to -64 afterwards. The show and hide moves
            // between zero and -64 depend on that starting point.
            ly = 0f;

            anchor.gameObject.SendMessage( "Start", SendMessageOptions.DontRequireReceiver );         // UIAnchorのStartメソッドを呼び出して位置計算をさせる
            // The anchor is turned off after its single positioning pass, so it stops
            // repositioning the object while Move animates it.
            anchor.enabled = false;

            ly = -64f;
            alpha = 0f;

        }


        public void Show( float delay = 0f ) {
            if( delay <= 0f ) {
                _Show();
            } else {
                // The delayed show is invoked by name, so renaming _Show breaks only the delayed
                // path.
                Invoke( "_Show", delay );
            }
        }

        void _Show() {
            Move( Vector3.zero, 0.2f, 0f );
            Fade( 0f, 1f, 0.2f, 0f, null );
        }

        public void Hide() {
            Move( new Vector3( 0f, -64f, 0f ), 0.2f, 0f );
            Fade( 1f, 0f, 0.2f, 0f, () =>
            {
                Destroy( gameObject );
            } );
        }



        void OnClose() {
            Hide();
        }

        void OnWatching() {
            // After the first call, further clicks during the hide fade do nothing, and onWatching
            // runs at most once.
            if( isCallback ) {
                return;
            }
            isCallback = true;

            if( onWatching != null ) {
                onWatching();
            }

            Hide();
        }


    }
}
