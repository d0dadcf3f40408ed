/*
 * Cycles the icons of a connecting effect: each time the tween animation finishes, all icons
 * switch to one shared random sprite and their tweens restart from the beginning.
 */
using UnityEngine;

namespace Obnedor
{
	/// <summary>
	/// 接続中エフェクト
	/// </summary>
	public class CommunicationDisplay : MonoBehaviour
	{
		private const string BASE_SPRITE_NAME = "stage_select_area_{0:D3}";

		[SerializeField]
		private UISprite[] icons;


		void Start()
		{
			ChangeSprites();
		}

		/// <summary>
		/// アニメーション完了時のイベント
		/// </summary>
		public void OnFinishAnimation()
		{
			ChangeSprites();

			ResetTweens();
		}

		/// <summary>
		/// 画像変更
		/// </summary>
		private void ChangeSprites()
		{
			// The int overload excludes 14, giving 0 to 13; index 7 formats to
			// stage_select_area_007.
			int index = UnityEngine.Random.Range(0, 14 );
			foreach (var icon in icons)
			{
				icon.spriteName = string.Format(BASE_SPRITE_NAME, index);
			}
		}

		/// <summary>
		/// Tween初期化
		/// </summary>
		private void ResetTweens()
		{
			foreach( var icon in icons )
			{
				var tweens = icon.GetComponents<UITweener>();
				foreach (var tween in tweens)
				{
					tween.ResetToBeginning();
					tween.PlayForward();
				}
			}
		}
	}
}
