/*
 * Closes the UIWindow on the same GameObject whenever onButton is invoked, such as from a button
 * click.
 */
using UnityEngine;

namespace Obnedor
{
    [RequireComponent(typeof(UIWindow))]
    public class AllClear : MonoBehaviour {
        void Start () {
        }
        
        public void onButton()
        {
            UIWindow window = GetComponent<UIWindow>();
            window.Close();
        }
        
    }
}
