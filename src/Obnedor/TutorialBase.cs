/*
 * Base for the tutorial steps. Start disables the colliders under each listed object, so every
 * subclass that calls base.Start begins with them off.
 */
using System.Linq;
using UnityEngine;

namespace Obnedor
{
    public class TutorialBase : MonoBehaviour
    {
        [SerializeField]
        GameObject[] disableObjects;

        protected virtual void Start()
        {
            DisableCollider();
        }

        // 親オブジェクト配下のColliderを全て無効化する
        public void DisableCollider()
        {
            foreach (GameObject disableObj in disableObjects)
            {
                // Passing false skips inactive children, so their colliders stay enabled. Nothing
                // here turns any collider back on.
                Collider[] colliders = disableObj.GetComponentsInChildren<Collider>(false).Select(c => c.gameObject.GetComponent<Collider>()).ToArray();
                foreach (var collider in colliders)
                {
                    collider.enabled = false;
                }
            }
        }

    }
}
