/*
 * Renders one camera into an assigned render texture and copies the pixels into a screen-sized
 * texture that is passed to the caller's callback. Start must run before CaptureScreen because it
 * creates that texture. The same texture object is handed out on every capture, so each new
 * capture overwrites what earlier callers received.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Obnedor
{
    public class Capture : MonoBehaviour
    {
        private const string RESULT_TEXTURE_NAME = "capture_map";
        #region field
        [SerializeField] private Camera targetCamera;
        [SerializeField] private RenderTexture renderTexture;
        private Texture2D texture;
        #endregion

        // Use this for initialization
        private void Start()
        {
            // The texture is sized to the screen at startup. ReadPixels below copies exactly this
            // width and height from the active render texture.
            texture = new Texture2D(Screen.width, Screen.height, TextureFormat.ARGB32, false);
            texture.name = RESULT_TEXTURE_NAME;
        }

        /// <summary>
        /// 画面キャプチャ
        /// </summary>
        /// <param name="callback"></param>
        public void CaptureScreen(Action<Texture2D> callback)
        {
            StartCoroutine(_CaptureScreen(callback));
        }

        private IEnumerator _CaptureScreen(Action<Texture2D> callback)
        {
            //こいつを挟まないとキャプチャに失敗する
            targetCamera.targetTexture = renderTexture;
            targetCamera.Render();
            // Pixels are read only after the frame has ended, once rendering into the render
            // texture is complete.
            yield return new WaitForEndOfFrame();
            RenderTexture.active = renderTexture;
            texture.ReadPixels(new Rect(0, 0, texture.width, texture.height), 0, 0);
            texture.Apply();
            // Clearing the camera target and the active render texture sends later rendering back
            // to the screen.
            targetCamera.targetTexture = null;
            RenderTexture.active = null;
            if (callback != null) callback(texture);
        }
    }
}
