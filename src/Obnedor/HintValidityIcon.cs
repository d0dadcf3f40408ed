/*
 * Wraps an Animator that plays one hint-validity icon through Standby, Show, Loop, ShowImpact and
 * Hide states; HintUIManager chooses icons by their type and calls Show, ShowImpoact or Hide.
 */
using UnityEngine;
using ShanghaiLib;

namespace Obnedor
{
	public class HintValidityIcon : MonoBehaviour
	{
		const string ANIM_STANDBY	= "Standby";
		const string ANIM_SHOW		= "Show";
		const string ANIM_SHOW_IMPACT = "ShowImpact";
		const string ANIM_LOOP		= "Loop";
		const string ANIM_HIDE		= "Hide";
		
		[SerializeField] public HintValidityType type;	// ヒント有効度情報種類
		[SerializeField] Animator anim;
		[SerializeField] int loopCount = 5;
		
		int loop;
		
		public void Activate()
		{
			gameObject.SetActive(true);
		}
		
		void Start()
		{
			Reset();
			Hide(false);
		}
		
		public void Show(bool animation = true)
		{
			if (animation)
			{
				anim.SetTrigger(ANIM_SHOW);
			}
			else
			{
				Reset();
				anim.Play(ANIM_LOOP);
			}
		}
		
		public void ShowImpoact()
		{
			anim.SetTrigger(ANIM_SHOW_IMPACT);
		}
		
		public void Hide(bool animation = true)
		{
			if (animation)
			{
				if (CheckSetHideTrigger())
				{
					anim.SetTrigger(ANIM_HIDE);
				}
			}
			else
			{
				Reset();
				anim.Play(ANIM_STANDBY);
			}
		}

		bool CheckSetHideTrigger()
		{
			AnimatorStateInfo state = anim.GetCurrentAnimatorStateInfo (0);
			// Setting no trigger while in Standby or Hide means that hiding an icon that is
			// already hidden or hiding does nothing.
			if (state.IsName(MakeStateName(ANIM_STANDBY)) || state.IsName(MakeStateName(ANIM_HIDE)))
			{
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Each call counts one loop; on reaching loopCount (5 by default) the icon hides itself.
		/// </summary>
		public void OnLoopOneCircle()
		{
			loop++;
			if (loop >= loopCount)
			{
				Hide();
			}
		}
		
		public void OnHideFinish()
		{
			Debug.Log("<color=yellow>OnHideFinish():" + gameObject.name + "</color>");
			Reset();
		}
		
		void Reset()
		{
			loop = 0;
			anim.ResetTrigger(ANIM_SHOW);
			anim.ResetTrigger(ANIM_HIDE);
		}
		
		string MakeStateName(string stateName)
		{
			// IsName needs the full path, the layer name plus the state, as in Layer.Hide.
			return anim.GetLayerName(0) + "." + stateName;
		}
	}
}
