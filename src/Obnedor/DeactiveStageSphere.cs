/*
 * Not-yet-reachable stage node: tints its sprite with a colour derived from the stage number and
 * enlarges semi-boss stages.
 */
using ShanghaiLib;
using UnityEngine;

namespace Obnedor
{

    public class DeactiveStageSphere : StageSphereBase
    {
        [SerializeField]
        private UISprite sphereSprite;
        
        protected override void UpdateView()
        {
            base.UpdateView();
            if (StageData != null)
            {
                sphereSprite.color = StageDataUtil.CalcConstellationColor(StageData.StageNum);
                
                // Reads the field directly; it holds the same value as StageData.
                if(StageDataUtil.IsSemiBossStage(stageData.StageNum))
                {
                    OnSemiBossView();
                }
            }
        }

        private void OnSemiBossView()
        {
            // Scales x and y by 1.5 and leaves z at 1; the scale is never reset here.
            sphereSprite.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
        }
    }

}
