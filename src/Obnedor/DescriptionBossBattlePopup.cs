/*
 * Shows a boss battle intro popup with the question count and an animated boss image. Callers set
 * Area, StageIndex and QuestionCount before Init, and closing the popup always starts the stage.
 */
using UnityEngine;

namespace Obnedor
{
/// <summary>
/// 対戦ステージボスポップアップ
/// </summary>
public class DescriptionBossBattlePopup : SimplePopup
{
    [SerializeField]
    private UILabel questionCountLabel;
    [SerializeField]
    private GameObject imageRoot;

    public SELECTED_AREA Area { get; set; }

    public int StageIndex { get; set; }

    public int QuestionCount { get; set; }

    public void Init()
    {
        UpdateView();
    }

    private void UpdateView()
    {
        this.questionCountLabel.text = string.Format(Localization.Get("question_count"), this.QuestionCount);
        this.SetImage();
    }

    private void SetImage()
    {
        var prefab = StageDataUtil.FindBossPrefab(this.imageRoot, this.Area, this.StageIndex);
        // For MOUSE stage 25 the image root is moved to the origin before the prefab is scaled to
        // 0.3 and played.
        if (this.Area == SELECTED_AREA.MOUSE && this.StageIndex == 25)
        {
            this.imageRoot.transform.localPosition = new Vector3(0, 0, 0);
        }

        prefab.transform.localScale = new Vector3(0.30f, 0.30f, 1.0f);
        prefab.DestroyScaleComponent();
        prefab.GotoPlayAll();
    }

    /// <summary>
    /// 閉じる
    /// </summary>
    public override void OnClose()
    {
        // Any OnCloseFinish set by the caller is replaced, so starting the game is the only close
        // action.
        OnCloseFinish = () =>
        {
            StartGame();
        };

        base.OnClose();
    }

    private void StartGame()
    {
        var sc = ShanghaiTools.FindObject<ShanghaiSceneManager>();
        // SendMessage is called by name with true, so the scene must keep a ShowSeltaroView method
        // that accepts a bool.
        sc.SendMessage("ShowSeltaroView", true);
    }
}
}
