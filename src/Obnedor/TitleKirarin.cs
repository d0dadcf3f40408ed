/*
 * Plays a repeating sparkle. Each cycle, SetStartParam picks a random wait, duration, size, screen
 * position and color pair. Update fades the sprite through those colors between fKirariStart and
 * fKirariEnd, then starts a new cycle once fKirariEnd has passed.
 */
using UnityEngine;
using Obnedor;

namespace Obnedor
{
	public class TitleKirarin : MonoBehaviour 
	{
		/// <summary>
		/// きらりん
		/// </summary>
		public UISprite KirariObj;
		
		//経過時間
		private float fStartTime = -1.0f;
		private float fKirariStart;
		private float fKirariEnd;
		private Vector3 ColA;
		private Vector3 ColB;
		
		void Start () 
		{
			SetStartParam();
		}
		
		void Update () 
		{
			float fNow = Time.time;
			
			float inter;
			
			Vector3 nowCol = new Vector3(0,0,0);
			
			if(fNow >= fKirariEnd)
			{
				SetStartParam();
			}
			else if(fNow >= fKirariStart)
			{
				// inter is the 0 to 1 progress through the sparkle: the first quarter fades in
				// with ColA scaled up, the second blends ColA into ColB, the third fades ColB out,
				// and the last quarter hides it. For example, start 3, end 5 and time 3.25 give
				// inter 0.125 and alpha 0.5.
				inter = (fNow - fKirariStart) / (fKirariEnd - fKirariStart);

				if(inter < 0.25f)
				{
					KirariObj.gameObject.SetActive(true);

					nowCol = ColA * inter * 4f;
			
					KirariObj.color = new Color (
						nowCol.x,  
						nowCol.y,  
						nowCol.z, 
						inter*4f);
				}
				else if(inter < 0.5f)
				{
					KirariObj.gameObject.SetActive(true);

					nowCol = ColB * ((inter - 0.25f) * 4f) + ColA * (1-(inter - 0.25f) * 4f);
					
					KirariObj.color = new Color (
						nowCol.x,  
						nowCol.y,  
						nowCol.z, 
						1.0f);
				}
				else if(inter < 0.75f)
				{
					KirariObj.gameObject.SetActive(true);
					
					KirariObj.color = new Color (
						ColB.x,  
						ColB.y,  
						ColB.z, 
						1.0f - (inter - 0.5f) * 4f);
				}
				else 
				{
					KirariObj.gameObject.SetActive(false);
				}
			}
			else if(fNow >= fStartTime)
			{
				KirariObj.gameObject.SetActive(false);
			}
			else
			{
				KirariObj.gameObject.SetActive(false);
			}
		}
		
		/// <summary>
		/// ◇エフェクトを流すメソッド
		/// </summary>
		private void SetStartParam()
		{
			fStartTime = Time.time;
			fKirariStart = fStartTime + ShanghaiTools.random10000(2f) + 1;
			fKirariEnd = fKirariStart + ShanghaiTools.random10000(1f) + 1;
			
			float size = ShanghaiTools.random10000(1f) + 1; 
			transform.localScale = new Vector3(size,size,1f);
			
			// size becomes half the sprite's width, taking 55 as the base width, so a scale of 1.5
			// gives 41.25.
			size *= 55f;
			size /= 2f;
			
			float maxW = Screen.width - size*2;
			float maxH = Screen.height - size*2;
			
			Vector3 nowPos = new Vector3(0,0,0);
			
			// Positions are re-rolled until they fall outside the fixed rectangle, which is
			// widened by size on each side.
			while(true)
			{
				nowPos.x = ShanghaiTools.random10000(maxW) - maxW / 2f;
				nowPos.y = ShanghaiTools.random10000(maxH / 2f + 200) - 200; 
				
				if(
					nowPos.x < -279f - size || 
					nowPos.x > 279f + size || 
					nowPos.y < -206f - size || 
					nowPos.y > -119f + size
					)
				{
					break;
				}
			}
			
			transform.localPosition = nowPos;
			
			fStartTime /= 10f;
			
			//カラーランダム
			int colType = (int)ShanghaiTools.random10000(2f);
			if(colType == 0)
			{
				ColA = new Vector3(1f,1f,0f);
				ColB = new Vector3(1f,1f,1f);
			}
			else if(colType == 1)
			{
				ColA = new Vector3(0.1f,0.3f,1f);
				ColB = new Vector3(1f,1f,1f);
			}
			else
			{
				ColA = new Vector3(1f,0f,0f);
				ColB = new Vector3(1f,0f,0f);
			}
		}
	}
}
