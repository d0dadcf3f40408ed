using UnityEngine;
using Obnedor;

namespace Obnedor
{
	/// <summary>
	/// タイトル画面のエフェクトを管理するスクリプトです
	/// タップするとエフェクトが出てタイトルが周りに出てきます
	/// </summary>
	public class TitleStartDirecting : MonoBehaviour
	{
		/// <summary>
		/// 背景を非アクティブにして画面をクリックできる状態にする処理
		/// </summary>
		public void HideBackgrond()
		{
			// The child named Background must exist, or this throws before clicks are enabled.
			base.transform.FindChild("Background").gameObject.SetActive(false);

			this.IsEnabledClick = true;
		}

		/// <summary>
		/// クリックできる状態化どうかを設定します
		/// </summary>
		public bool IsEnabledClick { get; private set; }
	}
}
