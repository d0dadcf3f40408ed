/*
 * Stores a player's avatar item choices and uses them to choose an icon from the atlas of a
 * serialized UISprite. AvatarItemData can be filled from raw ids or from friend and invite
 * records. AvatarSprite uses only base_chara from that data. It looks up that id in the data
 * manager's icon item list to get a file name, checks that the atlas has a sprite with that name,
 * and only then assigns it. The data manager is fetched on first use and then kept.
 */
using UnityEngine;

namespace Obnedor
{
	/// <summary>
	/// アバター内スプライトの選択を管理する。
	/// </summary>
	public class AvatarItemData
	{
		/// <summary>
		/// -1 means no base character has been set. GetIconSpriteName treats any value of 0 or
		/// below as 1.
		/// </summary>
		public int base_chara = -1;
		public int body;
		public int head;
		public int tail;
		public int accessory1;
		public int background;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public AvatarItemData()
		{
		}
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public AvatarItemData(int base_chara, int item_body, int item_head, int item_tail, int item_accessory1, int item_background)
		{
			Set(base_chara, item_body, item_head, item_tail, item_accessory1, item_background);
		}
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public AvatarItemData(FriendInfo data)
		{
			Set(data);
		}
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public AvatarItemData(InviteList.InviteUserData data)
		{
			Set(data);
		}
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public AvatarItemData(FriendList.FriendUserData data)
		{
			Set(data);
		}

		public void Set(int base_chara, int item_body, int item_head, int item_tail, int item_accessory1, int item_background)
		{
			this.base_chara = base_chara;
			this.body = item_body;
			this.head = item_head;
			this.tail = item_tail;
			this.accessory1 = item_accessory1;
			this.background = item_background;
		}
		public void Set(FriendInfo data)
		{
			if (data == null) return;

			base_chara = data.base_chara;
			body = data.item_body;
			head = data.item_head;
			tail = data.item_tail;
			accessory1 = data.item_accessory1;
			background = data.item_background;
		}
		/// <summary>
		/// Invite records supply no base_chara or tail here, so those fields keep their earlier
		/// values. On a new object those are -1 and 0.
		/// </summary>
		public void Set(InviteList.InviteUserData data)
		{
			if (data == null) return;

			body = data.item_body;
			head = data.item_head;
			accessory1 = data.item_accessory1;
			background = data.item_background;
		}
		public void Set(FriendList.FriendUserData data)
		{
			if (data == null) return;

			base_chara = data.base_chara;
			body = data.item_body;
			head = data.item_head;
			tail = data.item_tail;
			accessory1 = data.item_accessory1;
			background = data.item_background;
		}
		/// <summary>
		/// The order is body, head, tail, accessory1, background. base_chara is left out.
		/// </summary>
		public System.Collections.Generic.List<int> GetItemIdList()
		{
			return new System.Collections.Generic.List<int>{body,head,tail,accessory1,background};
		}
	}
	

	/// <summary>
	/// アバター内スプライトを管理するクラス
	/// </summary>
	public class AvatarSprite : UIBase 
	{
		protected DataManager _dataManager;
		protected DataManager dataManager
		{
			get{
				if( _dataManager == null ) _dataManager = CommonManager.GetInstance().GetOptionManager<DataManager>();
				return _dataManager;
			}
		}

		//親スプライト
		[SerializeField] protected UISprite sprite;
		
		public override void OnStart()
		{
			// Points the inherited widget cache at the serialized sprite, so SetSize resizes that
			// sprite.
			m_widget = sprite;
		}

		public void SetIcon( AvatarItemData data )
		{
			if( sprite == null ) return;
			
			string spriteName = GetIconSpriteName(data);
			
			// If the atlas has no sprite with this name, the miss is logged and the sprite keeps
			// its previous name.
			UISpriteData srt = sprite.atlas.GetSprite( spriteName );
			if( srt == null ){
				DeviceConsole.Log(string.Format("AvatarSprite.SetIcon : {0} is not found.",spriteName));
				return;
			}
			
			sprite.spriteName = spriteName;
		}
		
		protected string GetIconSpriteName( AvatarItemData data )
		{
			// Returns an empty name while the icon master list is not loaded.
			if (dataManager.IconItemList == null) return string.Empty;

			int base_chara = data.base_chara;
			// For example, an unset -1 or a 0 both become 1, so the icon falls back to the entry
			// for id 1.
			if(base_chara <= 0) base_chara = 1;

			IconItemList.IconItemData masterData = dataManager.IconItemList.GetIconItemData(base_chara);
			if (masterData != null){
				return masterData.filename;
			}
			return string.Empty;
		}
		
		public void SetSize( int size )
		{
			// Width and height get the same value, so the icon stays square.
			m_widget.width  = size;
			m_widget.height = size;
		}
	}
}
