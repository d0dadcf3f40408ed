/*
 * Popup whose exit button asks the scene to empty the black hole count and then closes its window.
 */
using UnityEngine;

/// <summary>
/// ブラックホールパック救済ポップアップのウィンドウ
/// </summary>
namespace Obnedor
{
	[RequireComponent(typeof(UIWindow))]
	public class StageBHLimited : MonoBehaviour
	{
	    void OnExitButtonClick()
	    {
			UIWindow w = this.GetComponent<UIWindow>();
	        SceneBase sbase = ShanghaiTools.FindObject<SceneBase>();
	        if(sbase != null)
			{
				sbase.SendMessage("EmptyBHCount");
			}
			w.Close();
	    }
	}
}
