/*
 * Shows the selected area's name and its seal sprite, and sends a click on the area button to the
 * area selection scene. Assigning SelectArea stores the value and redraws both widgets at once
 * through StageDataUtil lookups.
 */
using UnityEngine;

namespace Obnedor
{
	/// <summary>
	/// 星座名が表示部分
	/// </summary>
	public class AreaNameView : MonoBehaviour
	{
		#region フィールド
	    
		/// <summary>
		/// エリア名ラベル
		/// </summary>
		[SerializeField]
		private UILabel currentAreaNameLabel;
	    
		/// <summary>
		/// エリア名の印章画像
		/// </summary>
		[SerializeField]
		private UISprite currentJunishiSprite;
		
		private SELECTED_AREA selectArea;
		
		#endregion
		
		#region プロパティ
		
		/// <summary>
		/// 現在のエリア
		/// </summary>
		public SELECTED_AREA SelectArea
		{
			get
			{
				return selectArea;
			}
			
			set
			{
				selectArea = value;
				// The setter redraws right away, so the label and sprite always match the last
				// assigned area; assigning the same value again just redraws.
				UpdateView();
			}
		}
		#endregion
		
		#region メソッド
		
		/// <summary>
		/// 表示を更新
		/// </summary>
		private void UpdateView()
		{
			currentAreaNameLabel.text = StageDataUtil.GetAreaName(SelectArea);
			currentJunishiSprite.spriteName = StageDataUtil.GetConstellationSpriteName(SelectArea);
		}
		
		private void OnClickAreaButton()
		{
			StageSelectVer2SceneManager scene = ShanghaiTools.FindObject<StageSelectVer2SceneManager>();
			// The scene change is requested only after the stage select scene has finished
			// initializing; clicks before that do nothing.
			if(scene.isInitFinish == true)
			{
				scene.SceneChange("AreaSelect", true, null);			
			}
		}
		
		
		#endregion
	}
}
