/*
 * Once at startup, shows the player's member id and the framework UUID in a label. If no label is
 * assigned, it does nothing.
 */
using UnityEngine;
using Obnedor;

public class DebugUserInfo : MonoBehaviour
{
  [SerializeField]
  UILabel label;
  
  void Start()
  {
    if (label == null)
      return;
    
    CommonManager commonManager = CommonManager.GetInstance();
    DataManager dataManager = commonManager.GetOptionManager<DataManager>();
    ShanghaiStatus status = dataManager.ShStatus;
    
    label.text = string.Format("member_id:{0}\nUUID:{1}\n", status.MemberId, MobaFramework.GetUUID());
  }

  void Update()
  {
    
  }
}
