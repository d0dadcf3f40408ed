/*
 * Boss stage node on the stage-select map: every view refresh enables its collider only while the
 * stage is current, cleared or locked, and PlayArrivalEffect switches on an effect object.
 */
using ShanghaiLib;
using UnityEngine;

namespace Obnedor
{

    public class BossStageSphere : StageSphereBase
    {
        [SerializeField]
        private Collider sphereCollider;
        
        [SerializeField]
        private GameObject arrivalEffect;

        protected override void UpdateView()
        {
            base.UpdateView();
            SetCollider();
        }

        private void SetCollider()
        {
            // Without stage data the collider keeps whatever state it already had.
            if (StageData != null)
            {
                bool isActive = StageData.isCurrent || StageData.isCleared || StageData.isLock;
                // The collider is disabled while inactive and re-enabled on a later update.
                if (!isActive)
                {
                    sphereCollider.enabled = false;
                }
                else
                {
                    sphereCollider.enabled = true;
                }
            }
        }

        public void PlayArrivalEffect()
        {
            arrivalEffect.SetActive(true);
        }

    }

}
