using UnityEngine;

namespace Obnedor
{
	/// <summary>
	/// Constellation story popup: the text scrolls by itself, and the first close ends the scroll
	/// and switches to manual reading; the second close shuts it.
	/// </summary>
	[RequireComponent(typeof(UIWindow))]
	public class StoryPopup : SimplePopup
	{
		private const float BASE_TOP_POSITION_Y = 140f;

		[SerializeField] private GameObject imageRoot;
		[SerializeField] private GameObject manualScrollView;
		[SerializeField] private GameObject autoScrollView;
		[SerializeField] private UILabel manualScrollBodyLabel;
		[SerializeField] private UILabel autoScrollBodyLabel;
		[SerializeField] private UILabel closeButtonLabel;
		[SerializeField] private TweenPosition autoScrollTweenPosition;
		[SerializeField] private float divideDuration;

		private bool isFinishAnimation = false;

		/// <summary>
		/// Rows follow the area index and columns the constellation index; both tables must keep
		/// the same shape.
		/// </summary>
		private readonly string[][] storyTextTable = new string[][] {
			new string[] {
				"story_hydra",  //うみへび
				"story_crater", //杯
				"story_corvus", //鴉
				"story_lynx", //山猫
				"story_aries" //牡羊
			},
			new string[] {
				"story_bootes", //牧人
				"story_canes_venatici", //猟犬
				"story_corona_borealis", //冠
				"story_hercules", //ヘルクレス
				"story_taurus" //牡牛
			},
			new string[] {
				"story_canis_major", //大犬
				"story_eridanus", //エリダヌス
				"story_orion", //オリオン
				"story_lepus", //野兎
				"story_gemini" //双子
			},
			new string[] {
				"story_sagitta", //矢
				"story_hydrus", //みずへび
				"story_chamaeleon", //カメレオン
				"story_piscis_austrinus", //南魚
				"story_cancer" //蟹
			},
			new string[] {
				"story_leo_minor", //小獅子
				"story_camelopardalis", //キリン
				"story_ursa_minor", //小熊
				"story_ursa_major", //大熊
				"story_leo" //獅子
			},
			new string[] {
				"story_phoenix", //不死鳥
				"story_apus", //極鳥
				"story_tucana", //巨嘴鳥
				"story_argo_navis", //アルゴ船
				"story_virgo" //乙女
			},
			new string[] {
				"story_cassiopeia", //カシオペヤ
				"story_volans", //飛魚
				"story_cygnus", //はくちょう座
				"story_cepheus", //ケフェウス
				"story_libra" //てんびん
			},
			new string[] {
				"story_pavo", //くじゃく
				"story_centaurus", //ケンタウルス
				"story_lupus", //おおかみ座
				"story_andromeda", //アンドロメダ
				"story_scorpius" //さそり
			},
			new string[] {
				"story_canis_minor", //小犬
				"story_vulpecula", //キツネ
				"story_auriga", //ぎょしゃ座
				"story_monoceros", //一角獸
				"story_sagittarius" //いて
			},
			new string[] {
				"story_scutum", //盾
				"story_columba", //はと座
				"story_ophiuchus", //蛇使い
				"story_serpens", //へび座
				"story_capricornus" //やぎ
			},
			new string[] {
				"story_aquila", //わし
				"story_delphinus", //いるか
				"story_equuleus", //こうま
				"story_pegasus", //ペガサス
				"story_aquarius" //みずがめ
			},
			new string[] {
				"story_dorado", //カジキ
				"story_perseus", //ペルセウス
				"story_grus", //つる
				"story_cetus", //くじら
				"story_pisces" //うお
			},
			new string[] {
				"story_pyxis", //らしんばん
				"story_puppis", //とも
				"story_vela", //ほばし
				"story_carina", //竜骨
				"story_crux" //南十字
			},
			new string[] {
				"story_thuban", //四天王：土
				"story_cadmus", //四天王：風
				"story_radon", //四天王：水
				"story_golden", //四天王：炎
				"story_dragon" //黄金竜
			}
		};

		/// <summary>
		/// Title keys, same layout as the story table.
		/// </summary>
		private readonly string[][] constellationNameTable = new string[][] {
			new string[] {
				"hydra",  //うみへび
				"crater", //杯
				"corvus", //鴉
				"lynx", //山猫
				"aries" //牡羊
			},
			new string[] {
				"bootes", //牧人
				"canes_venatici", //猟犬
				"corona_borealis", //冠
				"hercules", //ヘルクレス
				"taurus" //牡牛
			},
			new string[] {
				"canis_major", //大犬
				"eridanus", //エリダヌス
				"orion", //オリオン
				"lepus", //野兎
				"gemini" //双子
			},
			new string[] {
				"sagitta", //矢
				"hydrus", //みずへび
				"chamaeleon", //カメレオン
				"piscis", //南魚
				"cancer" //蟹
			},
			new string[] {
				"leo_minor", //小獅子
				"camelopardalis", //キリン
				"ursa_minor", //小熊
				"ursa_major", //大熊
				"leo" //獅子
			},
			new string[] {
				"phoenix", //不死鳥
				"apus", //極鳥
				"tucana", //巨嘴鳥
				"argo_navis", //アルゴ船
				"virgo" //乙女
			},
			new string[] {
				"cassiopeia", //カシオペヤ
				"volans", //飛魚
				"cygnus", //はくちょう座
				"cepheus", //ケフェウス
				"libra" //てんびん
			},
			new string[] {
				"pavo", //くじゃく
				"centaurus", //ケンタウルス
				"lupus", //おおかみ座
				"andromeda", //アンドロメダ
				"scorpius" //さそり
			},
			new string[] {
				"canis_minor", //小犬
				"vulpecula", //キツネ
				"auriga", //ぎょしゃ座
				"monoceros", //一角獸
				"sagittarius" //いて
			},
			new string[] {
				"scutum", //盾
				"columba", //はと座
				"ophiuchus", //蛇使い
				"serpens", //へび座
				"capricornus" //やぎ
			},
			new string[] {
				"aquila", //わし
				"delphinus", //いるか
				"equuleus", //こうま
				"pegasus", //ペガサス
				"aquarius" //みずがめ
			},
			new string[] {
				"dorado", //カジキ
				"perseus", //ペルセウス
				"grus", //つる
				"cetus", //くじら
				"pisces" //うお
			},
			new string[] {
				"pyxis", //らしんばん
				"puppis", //とも
				"vela", //ほばし
				"carina", //竜骨
				"crux" //南十字
			},
			new string[] {
				"thuban", //四天王：土
				"cadmus", //四天王：風
				"radon", //四天王：水
				"golden", //四天王：炎
				"dragon" //黄金竜
			}
		};

		public SELECTED_AREA Area {
			get;
			set;
		}

		public int StageIndex {
			get;
			set;
		}

		protected override void Start ()
		{
			base.Start ();
			NGUITools.UpdateWidgetCollider (manualScrollBodyLabel.gameObject);
		}

		public void Init ()
		{
			ActiveAutoScroll (true);
			UpdateView ();
			SetTweenPosition ();
		}

		public override void OnClose ()
		{
			// The first close only stops the auto scroll and turns the button into a close button.
			if (!isFinishAnimation) {
				OnFinishAnimation ();
			} else {
				base.OnClose ();
			}
		}

		private void UpdateView ()
		{
			SetTitle ();
			SetStoryText ();
			SetImage ();
		}

		private void SetTitle ()
		{
			int constellationIndex = StageDataUtil.CalcConstellationIndex (Area, StageIndex);
			int areaIndex = StageDataUtil.GetConstellationIndex (Area);
			string constellationName = constellationNameTable [areaIndex] [constellationIndex];
			Title = Localization.Get (constellationName);
		}

		private void SetStoryText ()
		{
			int areaIndex = StageDataUtil.GetConstellationIndex (Area);
			string text = GetStoryText (areaIndex, StageIndex);
			manualScrollBodyLabel.text = autoScrollBodyLabel.text = text;
		}

		private string GetStoryText (int areaIndex, int stageIndex)
		{
			// The story picks its column from StageIndex alone, while the title also uses the
			// area.
			int constellationIndex = StageDataUtil.GetConstellationIndex (stageIndex);
			return Localization.Get (storyTextTable [areaIndex] [constellationIndex]);
		}

		private void SetImage ()
		{
			BossAnimationControl boss = StageDataUtil.FindBossPrefab (imageRoot, Area, StageIndex);
			boss.transform.localScale = new Vector3 (0.3f, 0.3f, 1);
			boss.DestroyScaleComponent ();
			boss.GotoPlayAll ();
			SetHidoraImagePosition ();
		}

		private void SetHidoraImagePosition ()
		{
			// The first constellation of the MOUSE area gets its own image position.
			if (Area == SELECTED_AREA.MOUSE) {
				int areaIndex = StageDataUtil.GetConstellationIndex (StageIndex);
				if (areaIndex == 0) {
					imageRoot.transform.localPosition = new Vector3 (-380, 80, 0);
				}
			}
		}

		private void SetTweenPosition ()
		{
			float height = manualScrollBodyLabel.height;
			// Scroll speed stays fixed: duration grows with text height, e.g. 600 high at a
			// divisor of 30 lasts 20 seconds.
			autoScrollTweenPosition.duration = height / divideDuration;
			// The text ends 140 above its height, so it scrolls completely out of view.
			autoScrollTweenPosition.to.y = BASE_TOP_POSITION_Y + height;
		}

		private void ActiveAutoScroll (bool isActive)
		{
			autoScrollView.SetActive (isActive);
			manualScrollView.SetActive (!isActive);
		}

		public void OnFinishAnimation ()
		{
			closeButtonLabel.text = Localization.Get ("close");
			ActiveAutoScroll (false);
			isFinishAnimation = true;
		}
	}
}
