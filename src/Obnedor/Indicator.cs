/*
 * Shows a reference-counted loading indicator with a timeout. Show creates one Indicator object
 * under the popup root, optionally with a communication display prefab, and counts each call; Stop
 * decrements the count and destroys the object when it reaches zero. While the object lives, its
 * Update advances a static timer, and once the timer passes the interval, TimeOut runs the
 * registered Callback once and calls Stop. All state is static, so every caller shares one timer,
 * one count and one callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Obnedor
{
	public class Indicator : MonoBehaviour
	{
	    /// <summary>
	    /// Default timeout in seconds, used by the Show overloads without an interval and always by
	    /// ResetTimeOut.
	    /// </summary>
	    private const float TimeOutDefaultInterval = 90f;
	    public static System.Action Callback { get; set; }

	    private static float time           = 0.0f;
	    private static float TimeOutInterval    = 0.0f;
	    private static bool  isTimeOut     = false;
	    private static GameObject disp       = null;

	    /// <summary>
	    /// Number of Show calls not yet matched by Stop; Show twice then Stop once leaves 1, and
	    /// the indicator stays.
	    /// </summary>
	    private static int count = 0;

	    private static Indicator instance = null;

	    public static int GetCount(){
	        return count;
	    }

	    

		/// <summary>
		/// Starts the native activity spinner when the component starts; OnDestroy stops it.
		/// </summary>
		private IEnumerator Start ()
		{
	        Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
	        Handheld.StartActivityIndicator();
			yield return new WaitForSeconds(0);
		}

	    private void Update()
	    {
	        // The static clock only advances while an instance exists, since only that instance's
	        // Update runs.
	        time += Time.deltaTime;

	        // isTimeOut keeps TimeOut from firing every frame after the first expiry; only Show or
	        // ResetTimeOut clear it.
	        if( time > TimeOutInterval && isTimeOut == false ) 
	        {
	            TimeOut();
	        }
	    }

	    /// <summary>
	    /// Restarts the clock with the 90-second default, replacing any interval given to Show.
	    /// </summary>
	    public static void ResetTimeOut()
	    {
	        time = 0.0F;
	        TimeOutInterval = TimeOutDefaultInterval;
	        isTimeOut = false;
	    }

	    /// <summary>
	    /// The callback is cleared after one call, so a later timeout runs nothing unless
	    /// SetCallback is used again. Stop takes away one Show count, not all of them.
	    /// </summary>
	    private void TimeOut()
	    {
	        isTimeOut = true;
	        if (Callback != null)
	        {
	            Callback();
	        }
	        Callback = null;
	        Stop();
	    }

	    /// <summary>
	    /// With isResend the body uses the retry text and callback runs when the popup closes;
	    /// otherwise the popup only informs and callback is ignored.
	    /// </summary>
	    public static void OpenTimeOutPopup(bool isResend, System.Action callback = null)
	    {
	        SimplePopup popup = PopupUtil.CreatePopup<SimplePopup>(true, true);
	        popup.Title = Localization.Get("error");

	        if (isResend)
	        {
	            popup.Body = Localization.Get("indicator_time_outed_1");
	            popup.OnCloseFinish = () =>
	            {
	                if (callback != null)
	                {
	                    callback();
	                }
	            };
	        }
	        else
	        {
	            popup.Body = Localization.Get("indicator_time_outed_0");
	        }
	    }

	    public static void SetCallback(System.Action callback = null)
	    {
	        Callback = callback;
	    }

	    /// <summary>
	    /// タイムアウトを0にリセットして表示する
	    /// </summary>
	    public static void Show(){ Show( TimeOutDefaultInterval, true ); }

	    /// <summary>
	    /// タイムアウトを0にリセットして表示する
	    /// 指定した時間をタイムアウト時間とする。
	    /// </summary>
	    /// <param name="timeoutInterval"> Timeoutinterval. </param>
	    public static void Show( float timeoutInterval ){ Show( timeoutInterval, true ); }

	    /// <summary>
	    /// タイムアウトを0にリセットして表示する
	    /// 表示を外部で行う場合はfalseを渡してください
	    /// </summary>
	    /// <param name="showDisplay">If set to <c>true</c> show display.</param>
	    public static void Show( bool showDisplay ){ Show( TimeOutDefaultInterval, showDisplay ); }

	    /// <summary>
	    /// タイムアウトを0にリセットして表示する
	    /// 表示を外部で行う場合はfalseを渡してください
	    /// </summary>
	    /// <param name="timeoutInterval">Timeout interval.</param>
	    /// <param name="showDisplay">If set to <c>true</c> show display.</param>
	    public static void Show( float timeoutInterval, bool showDisplay = true )
	    {
		    // Only the first Show in a sequence creates the object and display; later calls just
		    // restart the timer and add to the count, so showDisplay has no effect while an
		    // instance exists.
		    if (instance == null)
		    {
		    	Indicator indicatorInstance = ShanghaiTools.CreateGameobjectWithComponent<Indicator>();
		    	indicatorInstance.transform.parent = CommonManager.GetInstance().popupRoot.transform;
		    	instance = indicatorInstance;
		        if( showDisplay ){
		            ShowCommunicationDisplay();
		        }
		    }
	    	DeviceConsole.Log("<color=green>-OZ-:Indicator.Show[" + (count+1) + "]</color>");
	        time = 0.0F;
	        TimeOutInterval = timeoutInterval;
	        isTimeOut = false;
	        count++;
	    }

	    private static void ShowCommunicationDisplay() {
	        CommonManager inst = CommonManager.GetInstance();
	        disp = ShanghaiTools.CreateFromResourcePrefabInParent( "Prefabs/UI/CommunicationDisplay", inst.popupRoot.gameObject );
	    }

	    /// <summary>
	    /// Clearing instance lets the next Show build a new indicator.
	    /// </summary>
	    void OnDestroy(){
	        Handheld.StopActivityIndicator();
	        instance = null;
	    }

	    public static void Stop()
	    {
	    	DeviceConsole.Log("<color=green>-OZ-:Indicator.Stop:Try[" + (count-1) + "]</color>");
	        count--;

	        // Destruction happens only when the last outstanding Show is matched; Invisible also
	        // removes the communication display, which lives under the popup root rather than
	        // inside this object.
	        if( count <= 0 && instance != null )
	        {
		    	DeviceConsole.Log("<color=green>-OZ-:Indicator.Stop</color>");
		        NGUITools.Destroy( instance.gameObject );
		        instance.Invisible();
	        }
	        // Extra Stop calls clamp the count at 0, so a later Show starts again from 1.
	        if(count < 0){
	            count = 0;
	        }
	    }

	    public void Invisible(){
	        if( disp != null )
	        {
	            GameObject.Destroy(disp);
	            disp = null;
	        }
	    }

	    /// <summary>
	    /// True while an indicator object exists, whatever the count.
	    /// </summary>
	    public static bool isShow()
	    {
	        bool isShow = false;
	        if(instance != null)
	        {
	            isShow = true;
	        }

	        return isShow;
	    }
	}
}
