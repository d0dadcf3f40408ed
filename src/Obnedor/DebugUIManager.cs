/*
 * Shows or hides a group of debug objects together from one flag. Awake clears the flag, hides the
 * toggle button and hides the objects. ToggleDebug flips the flag, and OnUpdate applies it to each
 * non-null object.
 */
using UnityEngine;

namespace Obnedor
{
	/// <summary>
	/// デバッグUIの管理クラス
	/// </summary>
	public class DebugUIManager : MonoBehaviour 
	{
		private bool debugEnable = false;
		[SerializeField] private GameObject toggleButton;
		[SerializeField] private GameObject[] toggleObjects;
		
		void Awake()
		{
			Init();
		}
		
		/// <summary>
		/// 初期化
		/// </summary>
		public void Init()
		{
			debugEnable = false;
			
			if(toggleButton != null){
				// The button starts hidden, and nothing here shows it again.
				toggleButton.SetActive(false);
			}
			
			OnUpdate();
		}
		
		/// <summary>
		/// デバッグの表示をトグル
		/// </summary>
		public void ToggleDebug()
		{
			debugEnable = !debugEnable;
			OnUpdate();
		}
		
		public void OnUpdate()
		{
			if(toggleObjects == null || toggleObjects.Length == 0){
				return;
			}
			foreach(GameObject obj in toggleObjects){
				if(obj != null){
					obj.SetActive(debugEnable);
				}
			}
		}
	}
}
