using UnityEngine;

/// <summary>
/// Only the blur sprite is removed here; the normal and fade-out sprites stay under this object's
/// control.
/// </summary>
public class TimeAttackTitlteSpriteController : MonoBehaviour
{

	#region プライベート変数

	/// <summary>
	/// ぼかし表示用
	/// </summary>
	[SerializeField]
	UISprite blurTextSprite;

	/// <summary>
	/// 通常状態で表示されるspirteスプライト
	/// </summary>
	[SerializeField]
	UISprite normalTextSprite;

	/// <summary>
	/// 消去用処理用のスプライト
	/// </summary>
	[SerializeField]
	UISprite FadeOutTextSprite;

	#endregion


	#region メソッド

	/// <summary>
	/// アニメーションが完了したら実行
	/// </summary>
	public void OnBulrTextScaled()
	{
		// Destroys only the blur sprite's GameObject, so it can run once; a second call would
		// touch a destroyed sprite.
		Destroy(blurTextSprite.gameObject);
	}

	#endregion
}
