/*
 * Arrays that are null or empty are skipped, and objects not listed in the chosen pair keep their
 * current state.
 */
using UnityEngine;

namespace Obnedor {
	/// <summary>
	/// 表示非表示
	/// flgがTrueだったらtrueShowの対象をShow、trueHideの対象をHideする
	/// flgがFalseだったらfalseShowの対象をShow、falseHideの対象をHideする
	/// </summary>
	public class VisibleController : MonoBehaviour {
		public GameObject[] trueShow;
		public GameObject[] trueHide;
		public GameObject[] falseShow;
		public GameObject[] falseHide;

		/// <summary>
		/// Only the pair that matches flg is touched, so Change(true) leaves the falseShow and
		/// falseHide objects as they were.
		/// </summary>
		public void Change(bool flg){
			if(flg){
				_Change(trueShow, true);
				_Change(trueHide, false);
			}else{
				_Change(falseShow, true);
				_Change(falseHide, false);
			}
		}
		private void _Change(GameObject[] list, bool active){
			if(list != null && 0 < list.Length){
				foreach(GameObject obj in list){
					obj.SetActive(active);
				}
			}
		}
	}
}
