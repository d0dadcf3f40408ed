/*
 * A fading overlay that fires OnTimeOut once after a set time. Init stores the duration and makes
 * the overlay transparent, Show fades it in over 0.2 s, and Update counts time from Start. Hide
 * clears the callback first, so a pending timeout cannot fire, then fades out and destroys the
 * object.
 */
using UnityEngine;


namespace Obnedor {
    public class AdVideoPreparation : UIBase {


        float timeOutDuration;

        float m_deltaTime;
        public System.Action OnTimeOut;


        public void Init( float timeOutDuration ) {
            this.timeOutDuration = timeOutDuration;
            alpha = 0f;
        }

        public void Show() {
            Fade( 0f, 1f, 0.2f, 0f, null );
        }

        public void Hide() {
            OnTimeOut = null;
            Fade( 1f, 0f, 0.2f, 0f, () =>
            {
                Destroy( gameObject );
            } );
        }

        void Start() {
            m_deltaTime = 0f;
        }


        void Update() {
            m_deltaTime += Time.deltaTime;
            if( OnTimeOut != null && m_deltaTime >= timeOutDuration ) {
                OnTimeOut();
                // Cleared after firing, so the timeout runs at most once.
                OnTimeOut = null;
            }
        }

    }
}
