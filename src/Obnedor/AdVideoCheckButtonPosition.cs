/*
 * Holds an anchor GameObject assigned in the inspector and returns it from GetAnchor.
 */
using UnityEngine;

namespace Obnedor {
    public class AdVideoCheckButtonPosition : MonoBehaviour {


        [SerializeField]
        GameObject anchor;
      

        public GameObject GetAnchor() {
            return anchor;
        }


    }
}
