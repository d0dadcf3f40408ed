using UnityEngine;

namespace Obnedor
{
	[RequireComponent(typeof(UITexture))]
	/// <summary>
	/// タイトルの背景
	/// </summary>
	public class TitleBackground : MonoBehaviour
	{
		[SerializeField]
		/// <summary>
		/// テクスチャをスクロールさせる速度
		/// </summary>
		private float addScrollSpeed;

		/// <summary>
		/// 背景のテクスチャを取得しているコンポーネント
		/// </summary>
		private UITexture texture;

		/// <summary>
		/// テクスチャのY座標
		/// </summary>
		private float uvY;

		// Use this for initialization
		void Start()
		{
			this.texture = GetComponent<UITexture>();
		}

		// Update is called once per frame
		void Update()
		{
			UpdateTextureUV();
		}

		/// <summary>
		/// uvを更新するメソッド
		/// </summary>
		private void UpdateTextureUV()
		{
			// This scrolls the texture downward by moving the UV's y value. The value is wrapped
			// back by one unit whenever it passes -1, so it stays within (-2, -1] at worst and the
			// texture keeps tiling.
			Rect rect = this.texture.uvRect;
			this.uvY -= this.addScrollSpeed * Time.deltaTime;
			if (this.uvY < -1f)
			{
				this.uvY++;
			}
			rect.y = this.uvY;
			this.texture.uvRect = rect;
		}
	}
}
