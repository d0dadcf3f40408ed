/*
 * Runs a boss presentation. GotoPlayAt and GotoPlayAll switch on objects in AllGO, SetTextures
 * loads one background texture into both the chara UITexture and the BackGround child, and
 * AnimationEnd notifies the scene manager. isLoadFinish is true after Awake and false while
 * SetTextures waits on its load. It turns true again once the load callback runs, or at once when
 * the texture is reported missing.
 */
using UnityEngine;
using Obnedor;
using Shanghai;

public class BossAnimationControl : MonoBehaviour
{
	/// <summary>
	/// 演出に使用する各オブジェクトを格納する
	/// 推奨->
	/// 0	:背景エフェクト
	/// 1	:雲
	/// 2	:キャラ本体
	/// 3~	:キャラエフェクト
	/// </summary>
	[SerializeField]
	public GameObject[]				AllGO;
	[SerializeField]
	private GameObject				chara;
	private DataManager				dataManager;

	public bool						isLoadFinish				{ get; private set; }
	#region Monodebugメソッド
	void Awake()
	{
		isLoadFinish = true;
	}
	#endregion

	#region UserDefineMethod
	//演出に適した変数の取得をするメソッド。
	//ここで演出に使用する変数の取得やらテクスチャの切り替えやらを行う
	public void setInit(DataManager data)
	{
		dataManager = data;
		if (dataManager.ShStatus.CurrentArea == SELECTED_AREA.MOUSE)
		{
		}
	}

	public void GotoPlayAt(int num)
	{
		// num must be a valid AllGO index; objects are only switched on here, never off.
		AllGO[num].SetActive(true);
	}

	public void GotoPlayAll()
	{
		foreach (GameObject _go in AllGO)
		{
			_go.SetActive(true);
		}
	}

	//アニメーションの終わりはここを叩くことで行う。
	public void AnimationEnd()
	{
		ShanghaiSceneManager _ssc = FindObjectOfType(typeof (ShanghaiSceneManager)) as ShanghaiSceneManager;
		// DontRequireReceiver keeps the call from raising an error when no component on the
		// manager has setAcPare.
		_ssc.SendMessage("setAcPare", SendMessageOptions.DontRequireReceiver);
	}

	public void DestroyScaleComponent()
	{
		Destroy(chara);
	}
	#endregion
	void Start()
    {
    }

    void Update()
    {
    }

    public void SetTextures(int areaIndex, int stageIndex)
    {
        UITexture front = chara.GetComponent<UITexture>();
        UITexture back = transform.FindChild("BackGround").GetComponent<UITexture>();

        int constellationIndex = StageDataUtil.GetConstellationIndex(stageIndex);

        // Names are one-based and two digits wide: areaIndex 0 with constellation index 4 gives
        // area_bg_01 and texture_05.
        string bundleName = string.Format("area_bg_{0:D2}", areaIndex + 1);
        string textureName = string.Format("texture_{0:D2}", constellationIndex + 1);

        isLoadFinish = false;
        var isExists = Shanghai.ResourceManager.LoadTexture(Shanghai.ResourceManager.NormalizeBundleName(bundleName), textureName, (Texture texture)
        =>
        {
            back.mainTexture = texture;
            front.mainTexture = texture;

            isLoadFinish = true;
        });

        if (!isExists)
        {
            isLoadFinish = true;
        }
    }
}
