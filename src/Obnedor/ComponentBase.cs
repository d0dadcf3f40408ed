/*
 * Base MonoBehaviour that caches its Transform and adds short properties for local and world
 * position, rotation and scale, plus parenting helpers and a clamped frame delta. Every shorthand
 * property reads and writes through trans, which fills m_trans on first access. Unity's Awake,
 * Start and Update are forwarded to the virtual OnAwake, OnStart and OnUpdate, so subclasses
 * override those instead of declaring the Unity methods again.
 */
using UnityEngine;

namespace Obnedor
{
	/// <summary>
	/// ObnedorのComponentBaseクラス
	/// ComponentBaseによってTransformのキャッシュなどが可能
	/// </summary>
	public class ComponentBase : MonoBehaviour
	{
		#region public static変数
		public static float oneFrameTime {
			get {//1フレーム当たりの時間
				return 1.0f/(float)Application.targetFrameRate;
			}
		}
		//update用のデルタ
		public static float deltaTime {
			get {
				float deltatime = Time.deltaTime;//前回のフレームからの時間
				// At 60 fps the threshold is 0.025 s, so a 0.05 s hitch is reported as about
				// 0.0167 s. Values between one and 1.5 frames pass through unchanged, so a
				// reported step never exceeds about 1.5 frames.
				if(deltatime >= (oneFrameTime*1.5f)){//いくつかのフレームが重なったと判断.1フレーム分の時間にしておく
					deltatime = oneFrameTime;
				}
				return deltatime;
			}
		}
		#endregion
		
		#region インスペクタ用変数
		/// <summary>
		/// Serialized but hidden, so the cache is saved with the object. trans fills it again if it
		/// is empty.
		/// </summary>
		[SerializeField, HideInInspector]
		protected Transform m_trans = null;
		#endregion
		
		#region プロパティ
		public Transform trans {//Transformをキャッシュする
			get {
				if(m_trans == null){
					m_trans = transform;
				}
				return m_trans;
			}
		}
		#endregion
		
		#region 子オブジェクト
		/// <summary>
		/// GameObjectを子に追加
		/// </summary>
		/// <param name="obj">Object.</param>
		public void AddChild(GameObject obj)
		{
			if(obj == null){
				return;
			}
			// Assigning Transform.parent keeps the world pose, so the child's local position,
			// rotation and scale are recomputed under this object.
			obj.transform.parent = trans;
		}
		/// <summary>
		/// ComponentBaseを子に追加
		/// </summary>
		/// <param name="obj">Object.</param>
		public void AddChild(ComponentBase obj)
		{
			if(obj == null){
				return;
			}
			obj.trans.parent = trans;
		}
		/// <summary>
		/// GameObjectを子から削除
		/// </summary>
		/// <param name="obj">Object.</param>
		/// <param name="parent">Object.</param>
		/// <description>
		/// 引数でparentを指定した場合、parentの子にobjが移行される。
		/// 指定しない場合は何にも属さないオブジェクトになる。
		/// </description>
		public void RemoveChild(GameObject obj, GameObject parent=null)
		{
			if(obj == null){
				return;
			}
			if(trans.childCount == 0){
				return;
			}
			//子の中からobjを探す.
			foreach(Transform child in trans){
				if(child.gameObject.Equals(obj)){
					if(parent == null){
						obj.transform.parent = null;
					}else{
						obj.transform.parent = parent.transform;
					}
					break;
				}
			}
			
		}
		/// <summary>
		/// ComponentBaseを子から削除
		/// </summary>
		/// <param name="obj">Object.</param>
		/// <param name="parent">Object.</param>
		/// <description>
		/// 引数でparentを指定した場合、parentの子にobjが移行される。
		/// 指定しない場合は何にも属さないオブジェクトになる。
		/// </description>
		public void RemoveChild(ComponentBase obj, GameObject parent=null)
		{
			if(obj == null){
				return;
			}
			if(trans.childCount == 0){
				return;
			}
			RemoveChild(obj.gameObject, parent);
		}
		#endregion
		
		#region trans操作
		/// <summary>
		/// parentを変更します.
		/// ローカルの座標・角度・サイズはそのまま.
		/// </summary>
		/// <param name="parent">Object.</param>
		public void ChangeParent(GameObject parent)
		{
			if(parent == null){
				return;
			}
			// Assigning trans.parent keeps the world pose and so changes the local values.
			// Buffering and restoring them keeps the same local offset under the new parent
			// instead.
			Vector3 lposBuffer = lpos;
			Vector3 angleBuffer = angle;
			Vector3 scaleBuffer = scale;
			trans.parent = parent.transform;
			lpos = lposBuffer;
			angle = angleBuffer;
			scale = scaleBuffer;
		}
		/// <summary>
		/// parentを変更します(ComponentBase)
		/// </summary>
		/// <param name="parent">Object.</param>
		public void ChangeParent(ComponentBase parent)
		{
			if(parent == null){
				return;
			}
			ChangeParent(parent.gameObject);
		}
		/// <summary>
		/// transformをリセットします
		/// </summary>
		public void ResetTransform()
		{
			lpos = Vector3.zero;
			angle = Vector3.zero;
			// Scale resets to one, not zero, so the object stays visible.
			scale = Vector3.one;
		}
		#endregion
		
		#region 座標
		//ローカル座標
		public Vector3 lpos {
			get {
				return trans.localPosition;
			}
			set {
				trans.localPosition = value;
			}
		}
		//グローバル座標
		public Vector3 gpos {
			get {
				return trans.position;
			}
			set {
				trans.position = value;
			}
		}
		//ローカル座標・Vector2
		public Vector2 lpos2 {
			get {
				return new Vector2(lpos.x, lpos.y);
			}
			set {
				// Reads the current z before writing, so the 2D setters never change depth.
				lpos = new Vector3(value.x, value.y, lpos.z);
			}
		}
		//グローバル座標・Vector2
		public Vector2 gpos2 {
			get {
				return new Vector2(gpos.x, gpos.y);
			}
			set {
				gpos = new Vector3(value.x, value.y, gpos.z);
			}
		}
		//ローカルX座標
		public float lx {
			get {
				return lpos.x;
			}
			set {
				lpos = new Vector3(value, lpos.y, lpos.z);
			}
		}
		//ローカルY座標
		public float ly {
			get {
				return lpos.y;
			}
			set {
				lpos = new Vector3(lpos.x, value, lpos.z);
			}
		}
		//ローカルZ座標
		public float lz {
			get {
				return lpos.z;
			}
			set {
				lpos = new Vector3(lpos.x, lpos.y, value);
			}
		}
		//グローバルX座標
		public float gx {
			get {
				return gpos.x;
			}
			set {
				gpos = new Vector3(value, gpos.y, gpos.z);
			}
		}
		//グローバルY座標
		public float gy {
			get {
				return gpos.y;
			}
			set {
				gpos = new Vector3(gpos.x, value, gpos.z);
			}
		}
		//グローバルZ座標
		public float gz {
			get {
				return gpos.z;
			}
			set {
				gpos = new Vector3(gpos.x, gpos.y, value);
			}
		}
		#endregion
		
		#region 回転
		//ローカル回転
		public Vector3 angle {
			get {
				// Unity returns these as degrees normalized to 0–360, so a value read back can
				// differ from the one set, for example -90 reads as 270.
				return trans.localEulerAngles;
			}
			set {
				trans.localEulerAngles = value;
			}
		}
		//ローカルX回転
		public float rx {
			get {
				return angle.x;
			}
			set {
				angle = new Vector3(value, angle.y, angle.z);
			}
		}
		//ローカルY回転
		public float ry {
			get {
				return angle.y;
			}
			set {
				angle = new Vector3(angle.x, value, angle.z);
			}
		}
		//ローカルZ回転
		public float rz {
			get {
				return angle.z;
			}
			set {
				angle = new Vector3(angle.x, angle.y, value);
			}
		}
		#endregion
		
		#region スケール
		//スケール
		public Vector3 scale {
			get {
				return trans.localScale;
			}
			set {
				trans.localScale = value;
			}
		}
		//スケールx1
		public float scale3 {
			// Only x is read, so a non-uniform scale reports just its x component. The setter
			// always makes the scale uniform.
			get {
				return scale.x;
			}
			set {
				scale = new Vector3(value, value, value);
			}
		}
		#endregion
		
		#region システム
		/// <summary>
		///  UnityのgameObjectをアクティベート
		/// </summary>
		public void Activate()
		{
			gameObject.SetActive(true);
		}
		/// <summary>
		///  UnityのgameObjectをディアクティベート
		/// </summary>
		public void Deactivate()
		{
			gameObject.SetActive(false);
		}
		#endregion
		
		#region ECS
		/// <summary>
		/// These stay private so that subclasses hook in through OnAwake, OnStart and OnUpdate.
		/// Start runs after every Awake in the scene, and Update runs once per frame while the
		/// object is enabled.
		/// </summary>
		void Awake()
		{
			OnAwake();
		}
		public virtual void OnAwake()
		{
		}
		void Start()
		{
			OnStart();
		}
		public virtual void OnStart()
		{
		}
		void Update()
		{
			OnUpdate();
		}
		public virtual void OnUpdate()
		{
		}
		#endregion
	}
}
