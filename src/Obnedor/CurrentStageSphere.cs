/*
 * Current stage node: each refresh writes the stage number on its label, and PlayArrivalEffect
 * switches on an effect object.
 */
using UnityEngine;

namespace Obnedor
{

    public class CurrentStageSphere : StageSphereBase
    {
        [SerializeField]
        private UICustomFontLabel numberLabel;

        [SerializeField]
        private GameObject arrivalEffect;
        
        protected override void UpdateView()
        {
            base.UpdateView();
            SetNumber();
        }

        private void SetNumber()
        {
            if (StageData != null)
            {
                numberLabel.text = StageData.StageNum.ToString();
            }

            // Set even without stage data, in which case the label keeps its previous text.
            numberLabel.hadChanged = true;
        }
        
        public void PlayArrivalEffect()
        {
            arrivalEffect.SetActive(true);
        }
    }

}
