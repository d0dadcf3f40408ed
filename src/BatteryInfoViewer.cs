/*
 * Shows the device battery state in a label and two sprites, fed by BatteryInfo. Awake shows the
 * last known level, registers UpdateBatteryInfo as the BatteryInfo.onReceive callback, and applies
 * the current reading at once. Later readings arrive through that callback. A "FAILURE" reading
 * hides the whole object, "CHARGING" switches to the charging sprites, and any other value is read
 * as a percentage.
 */
using UnityEngine;
using Obnedor;

public class BatteryInfoViewer : MonoBehaviour {
    [SerializeField]
    private UILabel m_BatteryLevelLabel;
    [SerializeField]
    private UISprite m_BatteryLevelSprite;
    [SerializeField]
    private UISprite m_BatteryCharactorSprite;
    
    public string batteryLevel {
        get { return m_BatteryLevelLabel.text; }
        set { m_BatteryLevelLabel.text = value; }
    }

    private void Awake() {
        batteryLevel = BatteryInfo.latestLevel;

        // Assigned with =, not +=, so this handler takes the place of whatever was stored before.
        BatteryInfo.onReceive = UpdateBatteryInfo;
        UpdateBatteryInfo(BatteryInfo.GetLatestLevel());
    }

    private void UpdateBatteryInfo(string level) {
        if ( level == "FAILURE" ) {
            gameObject.SetActive( false );
        } else if ( level != "CHARGING" ) {
            // The label is set before clamping, so a reading of "120" displays "120%" but picks
            // sprites as if it were 100.
            batteryLevel = level + "%";

            // int.Parse throws on any other non-numeric reading, including an empty string.
            int batrteryPercent = int.Parse( level );

            batrteryPercent = Mathf.Clamp( batrteryPercent, 0, 100 );

            // The comparisons are strict: 76 gives battery_full, 60 gives battery_75, 50 gives
            // battery_50, and 25 or lower (or a clamped -5, now 0) gives battery_25.
            if ( batrteryPercent > 75 ) {
                m_BatteryLevelSprite.spriteName = "battery_full";
                m_BatteryCharactorSprite.spriteName = "charactor_full";
            } else if ( batrteryPercent > 50 ) {
                m_BatteryLevelSprite.spriteName = "battery_75";
                m_BatteryCharactorSprite.spriteName = "charactor_full";
            } else if ( batrteryPercent > 25 ) {
                m_BatteryLevelSprite.spriteName = "battery_50";
                m_BatteryCharactorSprite.spriteName = "charactor_50";
            } else {
                m_BatteryLevelSprite.spriteName = "battery_25";
                m_BatteryCharactorSprite.spriteName = "charactor_25";
            }
        } else {
            // While charging, the label shows fixed text in place of a percentage.
            batteryLevel = "充電中";
            m_BatteryLevelSprite.spriteName = "battery_charge";
            m_BatteryCharactorSprite.spriteName = "charactor_charge";
        }
    }
}
