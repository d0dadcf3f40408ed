/*
 * Shows frames per second on its label, averaged over each interval of real time.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class ShowFrameRate : MonoBehaviour 
{
    public bool DontDestroyFlg = true; // true:再生速度を保つために、ゲーム中のシーンが変わっても今の再生速度を反映させる
    public float interval = 0.5f;
    public float oldTime; 
    public int frame;
	private UILabel ul;

    void Awake()
    {
        if (DontDestroyFlg)
            DontDestroyOnLoad(gameObject);  //シーンが変わっても、オブジェクトを破棄しない。
    }

    void Start () {
		oldTime = Time.realtimeSinceStartup;
		ul = GetComponent<UILabel> ();
	}
	
	void Update () {
        frame++;
        float now=Time.realtimeSinceStartup;
        float nTime = now - oldTime;
        if (nTime >= interval)
        {
            // For example, 30 frames over 0.5 seconds shows 60; realtimeSinceStartup keeps the
            // rate unaffected by Time.timeScale.
            ul.text = string.Format("fps:{0}\n", (frame / nTime).ToString());
            oldTime = Time.realtimeSinceStartup;
            frame = 0;
        }
	}
}
