/*
 * Plays a stamina-consumption animation on demand and forwards the animation's end event to a
 * caller-supplied callback; the Animation component is looked up in Start.
 */
using System;
using UnityEngine;

namespace Obnedor
{
	/// <summary>
	/// 消費したスタミナのエフェクト再生
	/// </summary>
	public class ConsumeStaminaEffect : MonoBehaviour
	{
		private Animation anim;

		/// <summary>
		/// スタミナが残ってる時のアイコン
		/// </summary>
		[SerializeField]
		private GameObject[] frontStaminaIcons;


		public bool IsActive
		{
			set
			{
				UpdateView( value );
			}
		}

		public System.Action FinishAnimationEvent
		{
			get;
			set;
		}

		public bool isPlaying
		{
			get
			{
				if(anim == null ) return false;
				return anim.isPlaying;
			}
		}

		void Start()
		{
			anim = GetComponent<Animation>();
		}

		public void UpdateView( bool isActive )
		{
			foreach( var icon in frontStaminaIcons )
			{
				icon.SetActive( true );
			}
		}

		/// <summary>
		/// Requires Start to have run, since anim is null before then; Rewind returns to the first
		/// frame, so calling this mid-animation restarts it.
		/// </summary>
		public void PlayAnimation()
		{
			anim.Rewind();
			anim.Play();
		}

		/// <summary>
		/// 終了フレーム付近で、AnimationEventから呼ばれる
		/// </summary>
		public void FinishAnimation()
		{
			if( FinishAnimationEvent != null )
			{
				FinishAnimationEvent();
			}
		}
	}
}
