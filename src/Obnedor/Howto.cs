/*
 * Shows three instruction pages in a UIWindow by toggling three text objects, then closes the
 * window. pageCounter starts at zero and counts calls to NextPage.
 */
using UnityEngine;

namespace Obnedor
{
    [RequireComponent(typeof(UIWindow))]
    public class Howto : MonoBehaviour {

        [SerializeField]
        GameObject HowtoWord01;
        [SerializeField]
        GameObject HowtoWord02;
        [SerializeField]
        GameObject HowtoWord03;
        int pageCounter;

        [SerializeField]
        UISprite sample;

        void Start () {
        }
        /// <summary>
        /// The first call swaps page one for page two. The second swaps page two for page three and
        /// changes the sample sprite, resizing it to its native size. Any later call closes the
        /// window.
        /// </summary>
        public void NextPage()
        {
            pageCounter++;

            if (pageCounter == 1)
            {
                HowtoWord01.SetActive(false);
                HowtoWord02.SetActive(true);
            }
            else if (pageCounter == 2)
            {
                HowtoWord02.SetActive(false);
                HowtoWord03.SetActive(true);

                sample.spriteName = "window_button_ok";
                sample.MakePixelPerfect();
            }
            else
            {
                UIWindow window = GetComponent<UIWindow>();            
                window.Close();
            }
        }
    }
}
