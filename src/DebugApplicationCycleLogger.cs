/*
 * Writes a tagged console line for each Unity lifecycle and application event the component
 * receives, so the order of startup, focus, pause, quit and teardown can be read from the log.
 * Create makes a new GameObject named after the class and attaches the component to it. Awake then
 * marks that object to survive scene loads, so one logger keeps reporting for the whole session.
 */
using UnityEngine;

public class DebugApplicationCycleLogger : MonoBehaviour {
    
    //------------------------------------------------------
    // メンバ変数
    //------------------------------------------------------
    private bool isFirstUpdate = true;
    
    //------------------------------------------------------
    // インスタンス生成
    //------------------------------------------------------
    public static void Create() {
        GameObject obj = new GameObject(typeof(DebugApplicationCycleLogger).Name);
        obj.AddComponent<DebugApplicationCycleLogger>();
    }
    

    //------------------------------------------------------
    // ライフサイクル
    //------------------------------------------------------
    private void Log(string str) {
        Debug.Log("[AppCycle]" + str);
    }
    
    private void Awake() {
        DontDestroyOnLoad(gameObject);
        Log("Awake");
    }

    private void Start() {
        Log("Start");
    }
    
    private void Update() {
        // Only the first frame's Update is logged, because the flag is cleared inside the branch
        // and later frames skip it.
        if (isFirstUpdate) {
            isFirstUpdate = false;
            Log("FirstUpdate");
        }
    }
    
    private void OnApplicationFocus(bool focus) {
        Log("OnApplicationFocus : " + focus);
    }
    
    private void OnApplicationPause(bool pause) {
        Log("OnApplicationPause : " + pause);
    }
    
    private void OnApplicationQuit() {
        Log("OnApplicationQuit");
    }

    private void OnDestroy() {
        Log("OnDestroy");
    }
}
