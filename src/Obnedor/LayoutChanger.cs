/*
 * Switches between layouts held as a list of LayoutChangerChildBase components. ChangeActivate
 * tells the child at one index to activate and every other child to deactivate. ChangeSendId
 * passes the same id to each child. The three child hooks default to doing nothing, so a subclass
 * overrides only the ones it needs.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Obnedor
{
	/// <summary>
	/// レイアウト切り替えクラス
	/// </summary>
	public class LayoutChanger : MonoBehaviour 
	{
		public List<LayoutChangerChildBase> children = new List<LayoutChangerChildBase>();

		/// <summary>
		/// 指定したレイアウトの切り替え
		/// </summary>
		/// <description>
		/// idのレイアウトを表示
		/// </description>
		/// <param name="id">表示するレイアウトの番号.</param>
		public virtual bool ChangeActivate(int id)
		{
			// A negative id passes this check. No index then matches, so every child is
			// deactivated and false is returned.
			if(id >= children.Count){
				return false;//範囲外
			}
			bool flag = false;
			for(int cnt=0; cnt<children.Count; cnt++){
				if(children[cnt] == null){
					continue;
				}
				if(cnt == id){
					children[cnt].ChangeThisActive();
					flag = true;
				}else{
					children[cnt].ChangeThisDeactive();
				}
			}
			// False also when the slot at id is null, even though the other children were still
			// deactivated.
			return flag;
		}
		
		/// <summary>
		/// 全てに、Id番号を送る
		/// </summary>
		/// <param name="id">送るId番号.</param>
		public virtual bool ChangeSendId(int id)
		{
			bool flag = false;
			for(int cnt=0; cnt<children.Count; cnt++){
				if(children[cnt] == null){
					continue;
				}
				flag = true;
				// The result is true as soon as one non-null child receives the id.
				children[cnt].ChangeSendId(id);
			}
			return flag;
		}
	}
	
	/// <summary>
	/// 小レイアウト
	/// </summary>
	public abstract class LayoutChangerChildBase : MonoBehaviour
	{
		public virtual void ChangeThisActive(){}
		public virtual void ChangeThisDeactive(){}
		public virtual void ChangeSendId(int id){}
	}
}
