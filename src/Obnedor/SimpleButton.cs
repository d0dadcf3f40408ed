/*
 * Button built on UIBase. Its OnPress, OnHover and OnClick handlers invoke optional delegates, an
 * optional SendMessage, and scale and color tweens. OnAwake records the starting x scale and alpha
 * as baseScale and baseAlpha, and every press, hover and enable effect multiplies from those. The
 * enabled state is the BoxCollider's enabled flag. ChangeEnable switches it together with alpha
 * and color, and hover effects are skipped while it is off.
 */
using UnityEngine;

namespace Obnedor
{
	/// <summary>
	/// SimpleButton.
	/// ボタン演出系を付け加えた、シンプルなボタンクラス
	/// </summary>
	[RequireComponent(typeof(BoxCollider))]
	[RequireComponent(typeof(UIButtonSound2))]
	public class SimpleButton : UIBase
	{
		#region デリゲート
		public delegate void ButtonDelegate(SimpleButton button);
		#endregion
		
		#region プロパティ
		public BoxCollider col {
			get {
				if(m_collider == null){
					m_collider = GetComponent<BoxCollider>();
				}
				return m_collider;
			}
		}
		
		public bool isEnable {
			get {
				// Reads the collider directly, so this always matches the last ChangeEnable call
				// or any outside change to the collider.
				return col.enabled;
			}
		}
		
		public bool isHover { get; protected set; }
		#endregion
		
		#region インスペクタ用変数
		[SerializeField] protected BoxCollider m_collider;
		#endregion
		
		#region クラス変数
		//ボタンクリック時
		public ButtonDelegate onClick;
		public ButtonDelegate onPress;
		public ButtonDelegate onRelease;
		
		//ボタンクリック時、SendMessageする
		public GameObject onClickSendMessageTarget;//SendMessageの対象
		public string onClickSendMessage;
		
		//演出系
		public bool enableClickAnimation = true;
		/// <summary>
		/// Pressed scale relative to baseScale. For example, a baseScale of 1.2 gives 1.14 while
		/// the button is held.
		/// </summary>
		public float onClickScaling = 0.95f;
		public float onClickScalingDuration = 0.125f;//ボタンおしたときの早さ。
		//ボタンオーバー
		public bool enableHoverAnimation = true;
		public Color onHoverColor = new Color(0.75f, 0.75f, 0.75f, 1);
		//ボタンdisable
		public float disableAlpha = 0.65f;
		public Color disableColor = new Color(0.35f, 0.35f, 0.35f, 1);
		
		//ボタンの基準カラー
		public Color baseColor = Color.white;
		//基本Scale
		protected float baseScale = 1.0f;
		//基本alpha
		protected float baseAlpha = 1.0f;
		#endregion
		
		/// <summary>
		/// Inspector context menu entry that restores the default disabled color.
		/// </summary>
		[ContextMenu("def::disableColor")]
		void __setDefault_disableColor()
		{
			disableColor = new Color(0.35f, 0.35f, 0.35f, 1);
		}
		
		#region override
		public override void OnAwake(){
			GetCollider();
			// Only x is kept, so a non-uniform starting scale becomes uniform after the first
			// press or hover tween.
			baseScale = scale.x;
			baseAlpha = alpha;
		}
		#endregion
		
		[ContextMenu("Get Collider")]
		public void GetCollider()
		{
			if(m_collider == null){
				m_collider = GetComponent<BoxCollider>();
			}
		}
		[ContextMenu("Add UISoundButton2")]
		public void AddUIButtonSound2()
		{
			UIButtonSound2 uibuttonsound = GetComponent<UIButtonSound2>();
			if(uibuttonsound == null){
				gameObject.AddComponent<UIButtonSound2>();
			}
		}
		
		/// <summary>
		/// 基準Scaleをセット
		/// </summary>
		/// <param name="baseScale">Base scale.</param>
		public void SetBaseScale(float baseScale)
		{
			this.baseScale = baseScale;
		}
		
		/// <summary>
		/// 基準Scaleを取得
		/// </summary>
		/// <returns>The base scale.</returns>
		public float GetBaseScale()
		{
			return baseScale;
		}
		
		/// <summary>
		/// 基準アルファ値をセット
		/// </summary>
		/// <param name="baseAlpha">Base alpha.</param>
		public void SetBaseAlpha(float baseAlpha)
		{
			this.baseAlpha = baseAlpha;
		}
		
		/// <summary>
		/// 基準アルファ値を取得
		/// </summary>
		/// <returns>The base alpha.</returns>
		public float GetBaseAlpha()
		{
			return baseAlpha;
		}
		
		#region 内部
		protected virtual void OnClick()
		{
			if(onClick != null){
				onClick(this);
			}
			// Runs after the delegate. With no explicit target, the first SceneBase found receives
			// the message. If there is none, nothing is sent. DontRequireReceiver avoids an error
			// when no method has that name.
			if(!string.IsNullOrEmpty(onClickSendMessage)){
				GameObject target = onClickSendMessageTarget;
				if(target == null){
					SceneBase scene = Object.FindObjectOfType<SceneBase>();
					if(scene != null){
						target = scene.gameObject;
					}
				}
				if(target != null){
					target.SendMessage(onClickSendMessage, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		protected virtual void OnPress(bool isDown)
		{
			if(isDown){
				
				if(onPress != null){
					onPress(this);
				}
				
				// Press starts from baseScale rather than the current scale, so it snaps back to
				// base size first. Release runs the same tween in reverse.
				Scaling(baseScale, onClickScaling*baseScale, onClickScalingDuration, 0f);
			}else{
				if(onRelease != null){
					onRelease(this);
				}
				
				Scaling(onClickScaling*baseScale, baseScale, onClickScalingDuration, 0f);
			}
		}
		protected virtual void OnHover(bool isHover)
		{
			if(!enableHoverAnimation){
				return;
			}
			// A disabled button ignores hover, so the colors set by ChangeEnable are not
			// overwritten.
			if(!isEnable){//disableは変化させない
				return;
			}
			this.isHover = isHover;
			if(isHover){
				// Hover reuses the pressed scale and duration.
				Scaling(onClickScaling*baseScale, onClickScalingDuration);
				TweenColorMultipleWithChildren.Begin(gameObject, onClickScalingDuration, onHoverColor);
			}else{
				Scaling(1.0f*baseScale, onClickScalingDuration);
				TweenColorMultipleWithChildren.Begin(gameObject, onClickScalingDuration, baseColor);
			}
		}
		#endregion
		
		#region パブリック
		/// <summary>
		/// ボタンの有効・無効を操作
		/// </summary>
		/// <param name="enable">If set to <c>true</c> enable.</param>
		public void ChangeEnable(bool enable, bool animation=true)
		{
			if(enable){
				// Alpha scales with baseAlpha. For example, a baseAlpha of 0.8 gives 0.8 when
				// enabled and 0.52 when disabled with the default disableAlpha of 0.65. The color
				// tween takes half the press duration.
				alpha = 1.0f * baseAlpha;
				TweenColorMultipleWithChildren.Begin (gameObject, onClickScalingDuration * 0.5f, baseColor);
				col.enabled = true;
			}else{
				alpha = disableAlpha * baseAlpha;
				TweenColorMultipleWithChildren.Begin (gameObject, onClickScalingDuration * 0.5f, disableColor);
				// With the collider off, the button receives no further press, click or hover
				// input.
				col.enabled = false;
			}
		}
		#endregion
		
		#region ECS
		void OnApplicationPause(bool pause)
		{
			// On resume, clears any hover state left from before the pause, so the button returns
			// to base scale and color.
			if(!pause){
				if(isHover){
					OnHover(false);
				}
			}
		}
		#endregion
	}
}
