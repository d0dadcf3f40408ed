using UnityEngine;

namespace Obnedor
{
	/// <summary>
	/// 難度星表示クラス
	/// </summary>
	public class DifficultyView : MonoBehaviour
	{
		#region フィールド
		
		/// <summary>
		/// 難易度星スプライト配列
		/// </summary>
		[SerializeField]
		private UISprite[] levelStarSprites;
		
		/// <summary>
		/// ステージの難度
		/// </summary>
		private int difficulty;
		
		#endregion	
	    
		#region プロパティ
	    
		/// <summary>
		/// ステージの難度
		/// </summary>
		public int Difficulty
		{
			get
			{
				return difficulty;
			}
			set
			{
				difficulty = value;
				UpdateView();
			}
		}
		#endregion
	    
		#region メソッド
		/// <summary>
		/// 難易度ビューの更新
		/// </summary>
		private void UpdateView()
		{
			// Only the first Difficulty stars are turned on; stars past that are turned off.
			for(int i = 0; i < this.levelStarSprites.Length; ++i)
			{
				if(i >= this.Difficulty)
				{
					this.levelStarSprites[i].gameObject.SetActive(false);
					continue;
				}
				this.levelStarSprites[i].gameObject.SetActive(true);
			}
		}
		
		#endregion
	}
}
