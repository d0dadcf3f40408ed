/*
 * Extends ComponentBase with widget access and tween-driven animation helpers. widget, uirect and
 * the three tween properties each look up a component once and cache it. The tween getters add the
 * component if it is missing and leave it disabled until Move, Fade or Scaling configures it and
 * plays it. Each animation call first snaps the object to its start value, resets the tween factor
 * to 0 and plays forward, so a new call restarts the one shared tween rather than stacking
 * another. isAnimation and SetTweenFactor act only on tweens already cached.
 */
using UnityEngine;

/// <summary>
/// UIのベース.
/// ComponentBaseはtransformキャッシュ系。
/// UIBaseはHUD関連。
/// </summary>
namespace Obnedor
{
	/// <summary>
	/// UI.
	/// </summary>
	public class UIBase : ComponentBase
	{
		#region プロパティ
		public UIWidget widget
		{
			get {
				if(m_widget == null){
					m_widget = GetComponent<UIWidget>();
				}
				return m_widget;
			}
		}
		[ContextMenu("Add UIWidget")]
		public void AddUIWidget()
		{
			// Replaces the cached widget, adding one when the object has none.
			m_widget = GetComponent<UIWidget>();
			if(m_widget == null){
				m_widget = gameObject.AddComponent<UIWidget>();
			}
		}
		
		public UIRect uirect
		{
			get {
				if(m_uirect == null){
					m_uirect = GetComponent<UIRect>();
				}
				return m_uirect;
			}
		}
		
		public float alpha
		{
			get {
				// With neither component, reads return 1 so callers get full opacity, and the
				// setter does nothing.
				if(uirect == null && widget == null){
					return 1.0f;
				}
				if(uirect != null){
					return uirect.alpha;
				}else{
					return widget.alpha;
				}
			}
			set {
				if(uirect != null){
					uirect.alpha = value;
				}else if(widget != null){
					widget.alpha = value;
				}
			}
		}
		#endregion
		#region マネージャ系
		public virtual int SetDepth(int rootDepth)
		{
			// Depths are assigned from rootDepth first, so the scan below sees the new values.
			UIWidget_DepthController.SetRootDepth(gameObject, rootDepth);
			//最後の数字を返す
			UIWidget[] widgets = GetComponentsInChildren<UIWidget>();
			if(widgets != null && widgets.Length > 0){
				// Starting at int.MinValue lets any depth, negatives included, become the maximum.
				int maxDepth = int.MinValue;
				foreach(UIWidget wd in widgets){
					if(maxDepth < wd.depth){
						maxDepth = wd.depth;
					}
				}
				return maxDepth;
			}
			return rootDepth;
		}
		#endregion
		#region インスペクタ用変数
		[SerializeField, HideInInspector] protected UIWidget m_widget = null;
		[SerializeField, HideInInspector] protected UIRect m_uirect = null;
		#region 演出
		[SerializeField, HideInInspector] protected TweenPosition m_tp = null;
		[SerializeField, HideInInspector] protected TweenAlpha m_ta = null;
		[SerializeField, HideInInspector] protected TweenScale m_ts = null;
		#endregion
		#endregion
		#region tween系
		public TweenPosition tp {
			get {
				if(m_tp == null){
					m_tp = GetComponent<TweenPosition>();
					if(m_tp == null){
						m_tp = gameObject.AddComponent<TweenPosition>();
					}
					// Not ignoring time scale means the tween follows Time.timeScale. Disabling it
					// right away stops a newly added tween from playing before it is configured.
					m_tp.ignoreTimeScale = false;
					m_tp.enabled = false;
				}
				return m_tp;
			}
		}
		public TweenAlpha ta {
			get {
				if(m_ta == null){
					m_ta = GetComponent<TweenAlpha>();
					if(m_ta == null){
						m_ta = gameObject.AddComponent<TweenAlpha>();
					}
					m_ta.ignoreTimeScale = false;
					m_ta.enabled = false;
				}
				return m_ta;
			}
		}
		public TweenScale ts {
			get {
				if(m_ts == null){
					m_ts = GetComponent<TweenScale>();
					if(m_ts == null){
						m_ts = gameObject.AddComponent<TweenScale>();
					}
					m_ts.ignoreTimeScale = false;
					m_ts.enabled = false;
				}
				return m_ts;
			}
		}
		public virtual bool isAnimation {
			get {
				// Checks only the cached fields, so querying never creates a tween component.
				if((m_tp != null && m_tp.enabled)
				|| (m_ta != null && m_ta.enabled)
				|| (m_ts != null && m_ts.enabled)){
					return true;
				}
				return false;
			} private set{}
		}
		
		
		public void SetTweenFactor(float factor)
		{
			// Only tweens already created are moved; missing ones are not added here.
			if(m_tp != null){
				m_tp.tweenFactor = factor;
			}
			if(m_ta != null){
				m_ta.tweenFactor = factor;
			}
			if(m_ts != null){
				m_ts.tweenFactor = factor;
			}
		}
		//移動
		public TweenPosition Move(Vector3 to, float duration, float delay=0f, System.Action onFinished=null)
		{
			// Starts from the current local position.
			return Move(lpos, to, duration, delay, onFinished);
		}
		//移動（Form）
		public TweenPosition MoveFrom(Vector3 from, float duration, float delay=0f, System.Action onFinished=null)
		{
			// from is an offset. For example, with lpos (0,0,0) and from (0,-100,0), the object
			// jumps to (0,-100,0) and slides back to (0,0,0).
			Vector3 to = lpos + from;
			return Move(to, lpos, duration, delay, onFinished);
		}
		/// <summary>
		/// 移動アニメーション
		/// </summary>
		/// <returns>The move.</returns>
		/// <param name="from">From.</param>
		/// <param name="to">To.</param>
		/// <param name="duration">Duration.</param>
		/// <param name="delay">Delay.</param>
		public TweenPosition Move(Vector3 from, Vector3 to, float duration, float delay=0f, System.Action onFinished=null)
		{
			//設定
			lpos = from;
			// The object is placed at from before configuring, so it already shows the start value
			// during any delay.
			tp.from = from;
			tp.to = to;
			tp.duration = duration;
			tp.delay = delay;
			// A zero factor makes the tween restart from the beginning even if an earlier run had
			// finished.
			tp.tweenFactor = 0f;
			
			//刺されるイベントを指定
			if(onFinished != null){
				// Set replaces any earlier finish callbacks. When onFinished is null, a callback
				// from a previous call stays attached.
				EventDelegate.Set(tp.onFinished, LambdaCallback.Create(gameObject, onFinished, true).Exec);
			}
			tp.PlayForward();
			return tp;
		}
		//アルファフェード
		public TweenAlpha Fade(float to, float duration, float delay=0f, System.Action onFinished=null)
		{
			// Starts from the current alpha.
			return Fade(alpha, to, duration, delay, onFinished);
		}
		/// <summary>
		/// アルファフェードアニメーション
		/// </summary>
		/// <returns>アルファtween.</returns>
		/// <param name="from">アルファ From.</param>
		/// <param name="to">アルファ To.</param>
		/// <param name="duration">継続時間.</param>
		/// <param name="delay">遅延時間.</param>
		/// <param name="onFinished">終了時コールバック.</param>
		public TweenAlpha Fade(float from, float to, float duration, float delay=0f, System.Action onFinished=null)
		{
			//設定
			alpha = from;
			ta.from = from;
			ta.to = to;
			ta.duration = duration;
			ta.delay = delay;
			ta.tweenFactor = 0f;
			
			//刺されるイベントを指定
			if(onFinished != null){
				EventDelegate.Set(ta.onFinished, LambdaCallback.Create(gameObject, onFinished, true).Exec);
			}
			ta.PlayForward();
			return ta;
		}
		//拡縮アニメーション
		public TweenScale Scaling(Vector3 to, float duration, float delay=0f, System.Action onFinished = null)
		{//途中から拡縮が始まるので、注意
			return Scaling(scale, to, duration, delay, onFinished);
		}
		public TweenScale Scaling(Vector3 from, Vector3 to, float duration, float delay=0f, System.Action onFinished = null)
		{
			//設定
			scale = from;
			ts.from = from;
			ts.to = to;
			ts.duration = duration;
			ts.delay = delay;
			ts.tweenFactor = 0f;
			
			//刺されるイベントを指定
			if(onFinished != null){
				EventDelegate.Set(ts.onFinished, LambdaCallback.Create(gameObject, onFinished, true).Exec);
			}
			
			ts.PlayForward();
			return ts;
		}
		//拡縮アニメーションX,Y,Z同時
		public TweenScale Scaling(float to, float duration, float delay=0f, System.Action onFinished = null)
		{
			// Tweens from the current scale to the same value on all three axes.
			return Scaling(scale, new Vector3(to, to, to), duration, delay, onFinished);
		}
		public TweenScale Scaling(float from, float to, float duration, float delay=0f, System.Action onFinished = null)
		{
			// For example, Scaling(1f, 0.95f, 0.125f) tweens from (1,1,1) to (0.95,0.95,0.95) over
			// 0.125 s.
			return Scaling(new Vector3(from, from, from), new Vector3(to, to, to), duration, delay, onFinished);
		}
		#endregion
	}
}
