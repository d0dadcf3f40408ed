/*
 * Fills the character profile popup for a given id. The title and three info labels come from
 * localization keys built from the id, and both sprite names are switched to that id's variant.
 */
using System;
using static Renvotor.DebugTool;
using UnityEngine;

namespace Obnedor
{
	public class CharacterSelectProfilePopup : SimplePopup
	{
		[SerializeField]
		private UILabel label1;
		[SerializeField]
		private UILabel label2;
		[SerializeField]
		private UILabel label3;
		[SerializeField]
		private UISprite sprite1;
		[SerializeField]
		private UISprite sprite2;
		
		public void Init(int charaId)
		{
			int index = charaId;
			
			Title = Localization.Get(string.Format("mypage_avatarchara_name_{0}", index));
			label1.text = Localization.Get(string.Format("mypage_avatarchara_info_{0}_1", index));
			label2.text = Localization.Get(string.Format("mypage_avatarchara_info_{0}_2", index));
			label3.text = Localization.Get(string.Format("mypage_avatarchara_info_{0}_3", index));
			
			sprite1.spriteName = GetCharacterSpriteName(sprite1.spriteName, index);
			sprite2.spriteName = ShanghaiTools.GetStringEndNumberConvert(sprite2.spriteName, index);
		}
		
		// キャラページ用に、スプライト名を変更する
		private string GetCharacterSpriteName(string spriteName, int index)
		{
			// Every "_back" is removed before the end-number conversion so that the conversion
			// acts on the end of the name, then one "_back" is appended; a name that never had the
			// suffix gains it.
			string str = spriteName.Replace("_back", string.Empty);
			str = ShanghaiTools.GetStringEndNumberConvert(str, index);
			str += "_back";
			
			return str;
		}
	}
}
