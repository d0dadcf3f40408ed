/*
 * Drives the hint panel: a friend avatar, a message window in horizontal or vertical layout, the
 * hint button's cost display and a set of validity icons. Init must run first: it measures both
 * windows into frame-size tables, hides the unused window and subscribes to the scene's
 * user-action event, so any input fades the message. SetNewHintData stores the hint, and
 * ShowValidityIcon later reads it after a coroutine wait to choose an icon.
 */
using UnityEngine;
using System.Collections;
using ShanghaiLib;

namespace Obnedor
{
	public class HintUIManager : MonoBehaviour
	{
		private const string	SIZE_BASE_CHAR = "あ";
		private const string	VERTICAL_REPLACE_STRING = "　";
		private readonly char[]	VERTICAL_REPLACE_TARGET_CHAR = {'、', '。'};
		
		[SerializeField] GameObject iconAnchor;
		[SerializeField] UIWidget iconRootWidget;
		[SerializeField] int iconSize = 64;
		
		[SerializeField] bool useVerticalWindow = true;
		[SerializeField] MessageWindow mwh;
		[SerializeField] MessageWindow mwv;
		
		[SerializeField] float mesShowDuration = 0.35f;
		[SerializeField] float mesHideDuration = 0.2f;
		[SerializeField] float mesHideScale = 0.25f;
		
		[SerializeField] UIBase disableRoot;
		[SerializeField] float disableAlpha;
		[SerializeField] bool buttonColliderChange = true;
		[SerializeField] Collider buttonCollider;
		
		[SerializeField] float iconShowWait = 4.0f;
		
		[SerializeField] HintCount count;
		[SerializeField] HintValidityIcon[] icons;
		
		AvatarSprite avatar;
		
		ShanghaiSceneBase sceneBase;
		
		string debugMessage = string.Empty;
		
		ShanghaiHintData hintData;
		bool isHintOver;
		
		Coroutine validityIconCoroutine;
		
		[SerializeField] GameObject[] debug_hintMode;
		
		public float DefaultIconShowWaitDuration
		{
			get
			{
				return iconShowWait;
			}
		}

		/**
		 * ShanghaiManagerのプロパティ
		 */
		private ShanghaiManager				sm
		{
			get
			{
				return sceneBase.sm;
			}
		}

		/// <summary>
		/// Backed by a static on ShanghaiHintMessageManager, so the layout setting is shared beyond
		/// this instance; Init copies useVerticalWindow into it.
		/// </summary>
		private bool	Vertical
		{
			set
			{
				ShanghaiHintMessageManager.Vertical = value;
			}

			get
			{
				return ShanghaiHintMessageManager.Vertical;
			}
		}



		/**
		 * 初期化処理
		 */
		public void	Init(ShanghaiSceneBase sceneBase, FriendInfo userData)
		{
			this.sceneBase = sceneBase;

			Vertical = useVerticalWindow;

			// アバター作成
			var avatarItemData = new AvatarItemData(userData);
			if (avatar == null)
			{
				avatar = AvatarSpriteManager.CreateFriendIcon(iconAnchor);
			}
			if (avatarItemData != null)
			{
				avatar.SetIcon(avatarItemData);
			}
			avatar.OnStart();
			avatar.SetSize(iconSize);
			avatar.SetDepth(iconRootWidget.depth+1);

			// 横向き用ウインドウの初期化
			mwh.size = new int[8];
			mwh.label.text = SIZE_BASE_CHAR;
			mwh.size[0] = mwh.label.height;
			mwh.label.text += "\n" + SIZE_BASE_CHAR;
			for (int i = 1; i < mwh.size.Length; i++)
			{
				mwh.size[i] = mwh.label.height - mwh.size[0] + mwh.frame.height;
				mwh.label.text += "\n" + SIZE_BASE_CHAR;
			}
			mwh.size[0] = mwh.frame.height;
			mwh.label.text = string.Empty;
			mwh.root.alpha = 0.0f;
			mwh.root.scale3 = mesHideScale;
			
			// 縦向き用ウィンドウの初期化
			mwv.size = new int[8];
			mwv.label.text = SIZE_BASE_CHAR;
			mwv.size[0] = mwv.label.width;
			mwv.label.text += SIZE_BASE_CHAR;
			for (int i = 1; i < mwv.size.Length; i++)
			{
				mwv.size[i] = mwv.label.width - mwv.size[0] + mwv.frame.width;
				mwv.label.text += SIZE_BASE_CHAR;
			}
			// 影用にUILabelを複製
			UILabel child = GameObjectExtension.DuplicateGameObject<UILabel>(mwv.label.gameObject);
			child.transform.parent = mwv.label.transform;
			// The shadow copy is offset by half of one character's width, so this step needs
			// size[0] before it is replaced by the frame width below.
			child.transform.localPosition = new Vector3(mwv.size[0]*0.5f, mwv.size[0]*0.5f, 0.0f);
			mwv.childLabel = child;
			
			mwv.size[0] = mwv.frame.width;
			mwv.label.text = string.Empty;
			mwv.root.alpha = 0.0f;
			mwv.root.scale3 = mesHideScale;
			
			// 不要な方のウィンドウを非アクティブにする
			if (Vertical)
			{
				mwh.root.Deactivate();
			}
			else
			{
				mwv.root.Deactivate();
			}

			// メッセージウィンドウを消すためのアクションを登録
			sceneBase.onAnyUserAction += OnAnyUserAction;
			
			// ヒント有効度表示アイコンを初期化
			foreach (HintValidityIcon icon in icons)
			{
				icon.Activate();
			}
		}
		
		public void OnHint()
		{
			sceneBase.ShowHint();
		}
		
		/**
		 * ヒントメッセージの表示
		 */
		public void ShowHintMessage(string message)
		{
			if (Vertical)
			{
				ShowHintMessageV(message);
			}
			else
			{
				ShowHintMessageH(message);
			}
		}
		
		/**
		 * ヒントメッセージの表示(横向きです。はい。)
		 */
		void ShowHintMessageH(string message)
		{
			// ラベルに表示
			mwh.label.text = message;
			// 横幅は固定
			mwh.frame.width = mwh.label.width + mwh.padding*2;
			// 縦幅はテキストの行数に従う
			string[] tmp = message.Split(new string[]{"\n"}, System.StringSplitOptions.None);
			// Split keeps empty parts, so a trailing newline counts as a line. Past the table, the
			// last entry plus 64 is used: 3 lines use size[2], and 9 lines use size[7] + 64.
			int frameHeight = mwh.size[0];
			if (tmp.Length > mwh.size.Length) {
				frameHeight = mwh.size[mwh.size.Length-1] + 32 + 32;
			} else {
				frameHeight = mwh.size[tmp.Length-1];
			}

			mwh.frame.height = frameHeight;
			
			// アニメーション
			mwh.root.Fade(1.0f, mesShowDuration);
			mwh.root.Scaling(1.0f, mesShowDuration);
		}
		
		/**
		 * ヒントメッセージの表示(縦向きです。はい。)
		 */
		void ShowHintMessageV(string message)
		{
			if(message.EndsWith("\n"))
			{
				message = message.Substring(0, message.Length-1);
			}
			string[] vmes = GetVerticalMessage(message);
			mwv.label.text = vmes[0];
			mwv.childLabel.text = vmes[1];
			// 縦幅はフォントサイズにそう
			mwv.frame.height = mwv.label.height + mwv.padding*2;
			// 横幅はテキストの行数に従う
			int tmp = message.IndexOf("\n");
			if (tmp <= 0)
			{
				tmp = 1;
			}
			int frameWidth = mwv.size[0];
			if(tmp > mwv.size.Length)
			{
				frameWidth = mwv.size[mwv.size.Length-1] + 32 + 32;
			}
			else
			{
				frameWidth = mwv.size[tmp-1];
			}

			mwv.frame.width = frameWidth;

			
			// アニメーション
			mwv.root.Fade(1.0f, mesShowDuration);
			mwv.root.Scaling(1.0f, mesShowDuration);
		}
		
		string[] GetVerticalMessage(string message)
		{
			// 0:表示用のstring
			// 1:影用のstring
			string[] mes = {string.Empty, string.Empty};
			for(int i = 0; i < message.Length; i++)
			{
				if (message[i].Equals('\n'))
				{
					mes[0] += "\n";
					mes[1] += "\n";
				}
				else {
					int flag = ContainsReplaceChar(message[i]) ? 1 : 0;
					mes[flag % 2] += message[i].ToString();
					mes[(flag + 1) % 2] += VERTICAL_REPLACE_STRING;
				}
			}
			return mes;
		}
		
		bool ContainsReplaceChar(char character)
		{
			foreach (char replace in VERTICAL_REPLACE_TARGET_CHAR)
			{
				if (replace.Equals(character))
				{
					return true;
				}
			}
			return false;
		}
		
		/**
		 * ヒントメッセージの非表示
		 */
		public void HideHintMessage()
		{
			// Fades the window out and shrinks it back to mesHideScale, the state Init leaves it
			// in, so the next show grows it from that size.
			if (Vertical)
			{
				mwv.root.Fade(0.0f, mesHideDuration);
				mwv.root.Scaling(mesHideScale, mesHideDuration);
			}
			else
			{
				mwh.root.Fade(0.0f, mesHideDuration);
				mwh.root.Scaling(mesHideScale, mesHideDuration);
			}
		}
		
		/**
		 * ヒント用の牌を表示
		 */
		public void ShowHintSeltaro(SeltaroObject[] seltaro)
		{
		}
		
		/**
		 * ヒントメッセージの表示を更新。画面がタッチされたら隠す
		 */
		void OnAnyUserAction()
		{
			HideHintMessage();
		}
		
		/**
		 * ヒント回数を設定する
		 */
		public void SetHintFreeCount(int count)
		{
			this.count.free.SetActive(true);
			this.count.freeLabel.text = count.ToString();
			this.count.needCrystal.SetActive(false);
			this.count.needCrystalPiece.SetActive(false);
		}
		
		public void SetNeedCrystal(int needCrystalCount, int needCrystalPieceCount)
		{
			// A positive crystal count takes priority; otherwise the piece cost is shown, even
			// when it is zero.
			if (needCrystalCount > 0)
			{
				SetNeedCrystal(needCrystalCount);
			}
			else
			{
				SetNeedCrystalPiece(needCrystalPieceCount);
			}
		}
		
		/**
		 * クリスタルで購入する個数表示
		 */
		public void SetNeedCrystal(int count)
		{
			debugMessage = "クリスタルが" + count + "個必要";
			this.count.free.SetActive(false);
			this.count.needCrystal.SetActive(true);
			this.count.needCrystalLabel.text = count.ToString();
			this.count.needCrystalPiece.SetActive(false);
		}
		
		/**
		 * クリスタルの欠片で購入する個数表示
		 */
		public void SetNeedCrystalPiece(int count)
		{
			debugMessage = "クリスタルの欠片が" + count + "個必要";
			this.count.free.SetActive(false);
			this.count.needCrystal.SetActive(false);
			this.count.needCrystalPiece.SetActive(true);
			this.count.needCrystalPieceLabel.text = count.ToString();
		}
		
		/**
		 * ボタンの有効無効切替
		 */
		public void SetButtonEnable(bool enable)
		{
			// The collider follows only when buttonColliderChange is set; otherwise just the alpha
			// changes.
			disableRoot.alpha = enable ? 1.0f : disableAlpha;
			if (buttonColliderChange)
			{
				buttonCollider.enabled = enable;
			}
		}
		
		/**
		 * ヒントの情報を新しいものに更新する
		 */
		public void SetNewHintData(ShanghaiHintData hintData, bool isHintOver)
		{
			// Null, or the same object already held, is ignored. New data cancels a pending
			// delayed icon display but leaves icons already shown alone; the next ShowValidityIcon
			// picks its icon from this data.
			if (hintData == null || this.hintData == hintData)
			{
				return;
			}
			// 有効度データのセット
			this.hintData = hintData;
			this.isHintOver = isHintOver;
			Debug.Log("<color=yellow>SetNewHintData():" + debugMessage + ":" + hintData.validity.ToString() + "</color>");

			TryStopValidityIconCoroutine();
		}
		
		/**
		 * ヒント有効度表示アイコン
		 */
		public void ShowValidityIcon(float duration = -1.0f)
		{
			// Zero is treated like a negative value, which means the default iconShowWait:
			// ShowValidityIcon(0) recurses with -1 and, at the default setting, waits 4 seconds.
			if (duration == 0.0f)
			{
				ShowValidityIcon(-1.0f);
			}
			else
			{
				float tmpDuration = duration;
				if (duration < 0.0f)
				{
					tmpDuration = iconShowWait;
				}
				// Cancels an earlier pending display and hides all icons at once, so only the
				// newest request ends up shown.
				TryStopValidityIconCoroutine();
				HideValidityIcon();
				validityIconCoroutine = StartCoroutine(_ShowValidityIcon(tmpDuration));
			}
		}
		
		IEnumerator _ShowValidityIcon(float duration)
		{
			yield return new WaitForSeconds(duration);
			ShowValidityIcon2();
		}
		
		void ShowValidityIcon2()
		{
			// When hints are over, the Non icon is shown; otherwise hintData must already have
			// been set by SetNewHintData.
			if (isHintOver)
			{
				ShowValidityIcon2(HintValidityType.Non);
			}
			else
			{
				ShowValidityIcon2(hintData.validity);
			}
		}
		
		void ShowValidityIcon2(HintValidityType type)
		{
			// ヒントのタイプアイコンを表示する
			foreach (HintValidityIcon icon in icons)
			{
				if (icon.type == type)
				{
					icon.Show();
				}
				else
				{
					icon.Hide();
				}
			}
		}
		
		/**
		 * 有効度アイコンをヒント中の有効度アイコン(Startに戻り、Showがループして、Hideして終了する)
		 */
		public void ShowValidityIconToImpact()
		{
			Debug.Log("<color=red>ShowValidityIconToImact()</color>");
			foreach (HintValidityIcon icon in icons)
			{
				if (icon.type == hintData.validity)
				{
					icon.ShowImpoact();
				}
				else
				{
					icon.Hide();
				}
			}
		}
		
		
		
		/**
		 * ヒント有効度表示アイコンを非表示
		 */
		public void HideValidityIcon()
		{
			foreach (HintValidityIcon icon in icons)
			{
				icon.Hide();
			}
		}

		void TryStopValidityIconCoroutine()
		{
			if(validityIconCoroutine != null)
			{
				StopCoroutine(validityIconCoroutine);
				validityIconCoroutine = null;
			}
		}
		
		public void SetHintMode(HintMode hintMode)
		{
			// Needs at least two entries; modes other than Simple and Detail deactivate both.
			debug_hintMode[0].SetActive(hintMode == HintMode.Simple);
			debug_hintMode[1].SetActive(hintMode == HintMode.Detail);
		}
		
		public void StartGuidePlay()
		{
		}
		
		public void EndGuidePlay()
		{
		}

		/// <summary>
		/// Shows the Non icon at once, without ShowValidityIcon's wait.
		/// </summary>
		public void ChangeDeadlock()
		{
			SetButtonEnable(false);
			ShowValidityIcon2(HintValidityType.Non);
		}
		
		/// <summary>
		/// size is filled in Init so that size[n-1] is the frame extent for n lines or columns;
		/// childLabel is the shadow label that Init creates at runtime.
		/// </summary>
		[System.Serializable]
		class MessageWindow
		{
			public UIBase root;
			public UISprite frame;
			public UILabel label;
			[HideInInspector] public UILabel childLabel;
			public int[] size;
			public int padding = 32;
		}
		
		[System.Serializable]
		class HintCount
		{
			public GameObject needCrystal;
			public UICustomFontLabel needCrystalLabel;
			public GameObject needCrystalPiece;
			public UICustomFontLabel needCrystalPieceLabel;
			public GameObject free;
			public UICustomFontLabel freeLabel;
		}
	}
}
