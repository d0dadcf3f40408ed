/*
 * Animates a floating title particle. Initialize reads its parent's local z once, and that z picks
 * the size, rising speed and brightness through SingleParameterRate mappings, while random inputs
 * pick the sway and pulse settings. Update then raises the parent each frame, sways it sideways on
 * a sine, pulses the BaseScale object and the second sprite's alpha, and sets isFinish on the
 * parent's Element_Gravity once y passes 1000. TransObject gives each animated value a random
 * start and rate inside its A to B ranges and advances it by frame time.
 */
using UnityEngine;
using Obnedor;

namespace Obnedor
{
	[System.Serializable]
	public class TransObject
	{
		public Transform TransformObj;
		
		/// <summary>
		/// 初期値の最低値
		/// </summary>
		public float InitValueA;
		
		/// <summary>
		/// 初期値の最高値
		/// </summary>
		public float InitValueB;

		/// <summary>
		/// 毎秒動く値の最低値
		/// </summary>
		public float AddPerSecA;
		
		/// <summary>
		/// 毎秒動く値の最高値
		/// </summary>
		public float AddPerSecB;
		
		private float InitValue;
		private float AddPerSec;

		/// <summary>
		/// 現在値
		/// </summary>
		private float fNow;
		
		/// <summary>
		/// １週を360度にする処理をするかどうかのフラグ
		/// </summary>
		public bool bRotationDegree;
		
		public void Initialize()
		{
			// Each random value is drawn using the B minus A span and then added to A.
			InitValue = InitValueA + ShanghaiTools.random10000(InitValueB - InitValueA);
			AddPerSec = AddPerSecA + ShanghaiTools.random10000(AddPerSecB - AddPerSecA);
			
			fNow = InitValue;
		}
		
		public void Update()
		{
			fNow += AddPerSec * Time.deltaTime;
			
			if(bRotationDegree)
			{
				// With bRotationDegree, fNow is wrapped back into 0 to 360, however far a single
				// frame moves it.
				while(fNow < 0)
				{
					fNow += 360.0f;
				}
				
				while(fNow > 360)
				{
					fNow -= 360.0f;
				}
			}
		}
		
		public float getNow()
		{
			return fNow;
		}

		/// <summary>
		/// cos関数による比率を取得
		/// </summary>
		public float getNowRot2Scale()
		{
			// fNow is taken as degrees, so 60 gives a cosine of 0.5 and 180 gives -1.
			return Mathf.Cos(fNow*Mathf.PI/180);
		}
	}
	
	[System.Serializable]
	public class SingleParameterRate
	{
		/// <summary>
		/// 変化する比較元の範囲（最低値）
		/// </summary>
		public float SrcFrom;
		
		/// <summary>
		/// 変化する比較元の範囲（最高値）
		/// </summary>
		public float SrcTo;
		

		/// <summary>
		/// 変化する対象の値（最低値）
		/// </summary>
		public float DestFrom;
		
		/// <summary>
		/// 変化する対象の値（最高値）
		/// </summary>
		public float DestTo;
		
		private float parameter;
		
		/// <summary>
		/// 現在の値変化対象の値を取得
		/// </summary>
		public float getParameter()
		{
			return parameter;
		}
		
		/// <summary>
		/// 現在の値(srcからの比率を)
		/// </summary>
		public float calcParameter(float src)
		{
			// Maps src linearly from the Src range onto the Dest range, e.g. Src 0 to 100 and Dest
			// 1 to 2 with src 25 give 1.25. Values outside the Src range are not clamped and land
			// outside the Dest range. The result is also stored for getParameter.
			float srcRange = this.SrcTo - this.SrcFrom;
			float now = src - this.SrcFrom;
			float rito = now / srcRange;
			float destRange = this.DestTo - this.DestFrom;
			parameter = this.DestFrom + destRange * rito;
			return parameter;
		}
		
	}
	
	/// <summary>
	/// ほし先生とふわふわタイトル画面
	/// </summary>
	public class TitleParticle : MonoBehaviour
	{
		/// <summary>
		/// 角度を一定にするようのオブジェクト
		/// </summary>
		public TransObject BaseScale;
		
		public TransObject BaseRotateZ;
		public TransObject RotateX;
		public TransObject RotateZ;
		
		/// <summary>
		/// スプライト
		/// </summary>
		[SerializeField]
		private UISprite SpriteObj;
		
		/// <summary>
		/// 2重スプライト
		/// </summary>
		[SerializeField]
		private UISprite DoubleSpriteObj;
		
		/// <summary>
		/// Y方向の補正
		/// </summary>
		public float AddY;
		
		/// <summary>
		/// Zの値による大きさの範囲
		/// </summary>
		public SingleParameterRate Scale;
		
		/// <summary>
		/// Zの値による移動速度
		/// </summary>
		public SingleParameterRate Move;
		
		/// <summary>
		/// Zの値による濃さ
		/// </summary>
		public SingleParameterRate Col;
		
		/// <summary>
		/// Zの値に上によるX移動の範囲角度角度
		/// </summary>
		public SingleParameterRate XSinT;
		
		/// <summary>
		/// Zの値に上によるX移動の加速度
		/// </summary>
		public SingleParameterRate XSinA;
		
		/// <summary>
		/// Zの値に上による２重発光の角度
		/// </summary>
		public SingleParameterRate SSinT;
		
		/// <summary>
		/// Zの値に上による２重発光の加速度
		/// </summary>
		public SingleParameterRate SSinA;
		
		private float StartTime;
		
		private Vector3 FirstPos;
		/// <summary>
		/// 移動するために多重親り親の参照
		/// </summary>
		private Transform MoveObj;
		
		private bool bMove = true;
		
		private Element_Gravity eg;
		
		void Start () 
		{
		}
		void Update () 
		{
			// Nothing moves until Initialize has found a parent with Element_Gravity.
			if(bMove && MoveObj != null)
			{
				BaseScale.Update();	
				
				// x swings around the start x with an amplitude of XSinA times the size factor,
				// and y climbs by Move units per second.
				MoveObj.localPosition = new Vector3(
					FirstPos.x + XSinA.getParameter() * Scale.getParameter() * Mathf.Sin((Time.time - StartTime) * XSinT.getParameter()),
					MoveObj.localPosition.y + Move.getParameter() * Time.deltaTime,
					MoveObj.localPosition.z
					);
				
				setParameters();
				
				if(MoveObj.localPosition.y > 1000)
				{
					//再利用するフラグをON
					eg.isFinish = true;
				}
			}
		}
		public void Initialize()
		{
			// The moved object is the parent, so the particle needs one, and the parent must carry
			// Element_Gravity for any motion to start.
			MoveObj = this.transform.parent.transform;
			
			eg = MoveObj.GetComponent<Element_Gravity>();
			
			if(eg == null)
			{
				bMove = false;
			}
			else
			{
			
				StartTime = Time.time;
				
				FirstPos = MoveObj.localPosition;
				
				float z = MoveObj.localPosition.z;
				
				Scale.calcParameter(z);
				Move.calcParameter(z);
				Col.calcParameter(z);
				XSinT.calcParameter(ShanghaiTools.random10000(1.0f));
				XSinA.calcParameter(ShanghaiTools.random10000(1.0f));
				SSinT.calcParameter(ShanghaiTools.random10000(1.0f));
				SSinA.calcParameter(ShanghaiTools.random10000(1.0f));
				
				MoveObj.localScale = new Vector3(Scale.getParameter(),Scale.getParameter(),1.0f);
				
				float c = Col.getParameter();
				
				SpriteObj.color = new Color(1.0f * c,1.0f * c,1.0f * c,1.0f);
				
				BaseScale.Initialize();
				
				setParameters();
			}
		}
		
		private void setParameters()
		{
			float sRange = Mathf.Sin((Time.time - StartTime) * SSinT.getParameter());
			float sMinus_0 = 0;

			if(sRange > 0f)
			{
				sMinus_0 = sRange;
			}
			
			float baseSize = BaseScale.getNow();
			
			// The scale pulses around baseSize by SSinA times the sine, while the second sprite
			// only shows on the positive half of the sine; e.g. baseSize 1, SSinA 0.2 and sine 0.5
			// give scale 1.1 and alpha 0.5.
			sRange = baseSize * SSinA.getParameter() * sRange;
			sRange += baseSize;

			BaseScale.TransformObj.localScale = new Vector3(sRange,sRange,1.0f);
			
			float c = Col.getParameter();
			
			DoubleSpriteObj.color = new Color(1.0f * c,1.0f * c,1.0f * c,sMinus_0);
		}
	}
}
