using UnityEngine;

namespace Obnedor {
	/// <summary>
	/// Base for managers whose OnInit must run at most once.
	/// </summary>
	public abstract class ManagerBase : MonoBehaviour
	{
		protected bool m_initializeFinish = false;


		/// <summary>
		/// Initialize this instance.
		/// </summary>
		public void Initialize(){	
			if(m_initializeFinish){
				return;
			}
			// The flag is set before OnInit, so a nested Initialize call from OnInit returns at
			// once.
			m_initializeFinish = true;
			OnInit ();
		}


		/// <summary>
		/// 初期化処理
		/// </summary>
		protected virtual void OnInit ()
		{
			
		}

	}
}
