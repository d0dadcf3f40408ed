/*
 * Keeps two objects in opposite active states from one flag, in the editor as well as at runtime.
 * Update watches ActiveFlg and, when it differs from last frame's value, turns ObjectA on and
 * ObjectB off or the other way round; a missing object is skipped.
 */
using UnityEngine;

/// <summary>
/// trueかfalseを切り替えるスクリプト
/// </summary>
[ExecuteInEditMode()]
public class ToggleActive : MonoBehaviour {
 
	
	public GameObject ObjectA;
	public GameObject ObjectB;
	
	void Awake () {
		
		
	}
	
	// Update is called once per frame
	void Update () {
		
		if(ActiveFlg != OldActiveFlg){
			SwitchActive(ActiveFlg);
		}
		OldActiveFlg = ActiveFlg;
		
	}
	
	//ボタンをアクティブにするか切り替えるかのプロパティ
	public bool ActiveFlg = true;
	/// <summary>
	/// Starts equal to ActiveFlg's default, so nothing is switched until the flag first changes.
	/// </summary>
	private bool OldActiveFlg = true;
	
	//activeを変更
	private void Activate(){
		// Activate, Deactivate and Toggle only set the flag; the objects change on the next
		// Update.
		ActiveFlg = true;
	}
	
	//activeを変更
	private void Deactivate(){
		ActiveFlg = false;
	}
	
	//activeを変更
	private void Toggle(){
		ActiveFlg = !ActiveFlg;
	}
	
	//アクティブ切り替え処理
	private void SwitchActive(bool flg)
	{
		NullCheckSetActive(ObjectA, flg) ;
		NullCheckSetActive(ObjectB, !flg);
	}
	
	private void ScaleActive(GameObject go, bool flg){
		if(go != null){
		TweenScale.Begin(go, 0.1f, (flg) ? Vector3.one : Vector3.zero);
		}
	}
	
	//アクティブ切り替え処理ガード付き
	private void NullCheckSetActive(GameObject go, bool flg){
		if(go != null){
			go.SetActive(flg);
		}
	}
}
