using UnityEngine;
using System;
using Obnedor;

/// <summary>
/// ScreenCapture
/// </summary>
public class ScreenCapture : MonoBehaviour
{
    private string SavePath = "/Capture/";
    private string FileNameFormat = "Back_{0}.png";
    private int count;

    [SerializeField] private CameraAnimation cameraAnimation;
    CountUpTimer2 timer;

    // Use this for initialization
    void Start()
    {
        // The timer is created as a child of this object, so it is destroyed along with it.
        timer = NGUITools.AddChild<CountUpTimer2>(this.gameObject);

        cameraAnimation.Initialize(timer);

        // timer
        timer.onUpdate = cameraAnimation.OnUpdate;
        timer.TimerStart(0.0f, 0.0f);
    }

    // Update is called once per frame
    void Update()
    {
        if ( Input.GetKeyDown(KeyCode.Space) ) {        
            // The parent folder of dataPath is the project folder, so captures go into a
            // Capture folder beside Assets; e.g. count 7 gives Back_007.png.
            string path = System.IO.Path.GetDirectoryName(Application.dataPath) + SavePath + FileNameFormat;
            // count goes up on every press, so names never repeat within a run, and the format
            // pads to at least three digits.
            path = string.Format(path, (count++).ToString("000"));

            Application.CaptureScreenshot(path);
        }
    }
}
