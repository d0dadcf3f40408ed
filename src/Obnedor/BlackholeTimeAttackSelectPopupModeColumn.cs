/*
 * One time-attack card for a tile count. Init tints the preview background from color data keyed
 * by tile count and shows the best time, total score and a localized tile-count label. It then
 * builds a miniature preview of the stage's bottom layer and lights as many rank stars as the
 * computed rank. The Start and Ranking handlers pass tilesNum and the stage data to delegates set
 * by the owner. GetSize and GetHeartTarget return inspector values.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Obnedor
{
    public class BlackholeTimeAttackSelectPopupModeColumn : UIBase
    {
        public delegate void OnSelectionButton(int tilesNum, StageDataColumn data);

        
        [SerializeField]
        UISprite previewBgSprite;
        [SerializeField]
        GameObject previewAnchor;
        [SerializeField]
        UIAtlas atlas;
        [SerializeField]
        Vector2 previewAreaSize = new Vector2(400f, 266f);
        [SerializeField, Space(10)]
        UILabel bestTimeLabel;
        [SerializeField]
        UILabel totalScoreLabel;
        [SerializeField]
        UILabel tilesNumLabel;
        [SerializeField]
        Vector2 rect = new Vector2(32, 32);
        [SerializeField]
        Transform heartTarget;
        [SerializeField, Space(10)]
        UISprite[] rankedStar;
        [SerializeField]
        Color seltaroColor = Color.black;
        [SerializeField]
        string rankedStarEnableSpriteName;
        [SerializeField]
        int previewSeltaroDepth = 10;

        public OnSelectionButton onSelectionStart;
        public OnSelectionButton onSelectionRanking;


        StageDataColumn data;
        int tilesNum;

        public void Init(int tilesNum, StageDataColumn stageData, int bestTime, string totalScore)
        {
            this.tilesNum = tilesNum;
            data = stageData;
            // tilesNum is an index into Consts.EVENT_TIME_ATTACK_TILES_NUM. The value at that
            // index builds the color key, and an index outside the array throws.
            previewBgSprite.color = CommonManager.GetInstance().GetOptionManager<DataManager>().ColorData.GetColor("TimeAttack_Tiles_" + Consts.EVENT_TIME_ATTACK_TILES_NUM[tilesNum]);

            // The server's best time is converted to play time before it is formatted.
            bestTimeLabel.text = BlackholeUtil.FormatTimeAttackTime(BlackholeUtil.ConvertTimeAttackPlayTimeFromServer(bestTime));
            totalScoreLabel.text = totalScore;
            tilesNumLabel.text = Localization.Get("tiles_num_" + Consts.EVENT_TIME_ATTACK_TILES_NUM[tilesNum]);

            CreatePreview();

            int rankNum = BlackholeUtil.GetStageRank(tilesNum, bestTime);
            // Stars lit are the smaller of rankNum and the array length. Rank 2 with three stars
            // lights the first two, and rank 5 lights all three. The remaining stars keep their
            // prefab look.
            for (int i = 0; i < rankedStar.Length && i < rankNum; i++)
            {
                rankedStar[i].spriteName = rankedStarEnableSpriteName;
                rankedStar[i].color = Color.white;
            }

            PopupUtil.CallOnLocalize( gameObject );
        }

        void CreatePreview()
        {
            // Without stage data, no preview is built.
            if (data == null) return;


            var shanghaiManager = new ShanghaiLib.ShanghaiManager(0);

            shanghaiManager.loadDatFile(data.DatFile.bytes);


            // Iterates a copy so tiles can be removed from seltaroList inside the loop. Only tiles
            // with z of 0 stay, and each gets the same fixed type, so every preview tile looks
            // alike.
            foreach (var seltaroObject in shanghaiManager.seltaroList.ToArray())
            {
                if (seltaroObject.z != 0)
                {
                    shanghaiManager.seltaroList.Remove(seltaroObject);
                    continue;
                }

                seltaroObject.type = new ShanghaiLib.SeltaroType((ShanghaiLib.SeltaroTypeCategory)5, (ushort)1);
                seltaroObject.displayType = new ShanghaiLib.SeltaroType((ShanghaiLib.SeltaroTypeCategory)5, (ushort)1);
            }

            var previewObjectList = new List<SeltaroDisplayObject>();

            // Built from seltaroList[0], so an empty bottom layer throws here. The template has its
            // collider off, is tinted and simplified, then copied once per tile and hidden.
            var basePreview = SeltaroDisplayObject.Create(shanghaiManager.seltaroList[0], previewAnchor, atlas, previewSeltaroDepth, false);
            basePreview.GetComponent<Collider>().enabled = false;

            basePreview.SortGameObjectInHierarchy();

            basePreview.ChangeColor(seltaroColor);

            basePreview.ConvertSimpleObject();

            foreach (var seltaroObject in shanghaiManager.seltaroList)
            {
                // Clones are made after the template has been tinted and simplified, so each copy
                // inherits those changes and then only needs its own tile and position.
                var previewSeltaro = GameObjectExtension.DuplicateGameObject<SeltaroDisplayObject>(basePreview.gameObject);

                previewSeltaro.seltaroObject = seltaroObject;
                SeltaroDisplayObject.SetPosition(previewSeltaro);

                previewObjectList.Add(previewSeltaro);
            }

            // The template is hidden so it does not appear twice over the first tile.
            basePreview.gameObject.SetActive(false);

            // The tile list goes through FittingSeltaroPanel's static state, so setting it must
            // come right before Fitting, which scales the tiles under previewAnchor to
            // previewAreaSize.
            FittingSeltaroPanel.SetSeltaroList(previewObjectList);
            FittingSeltaroPanel.Fitting(previewAnchor, previewAreaSize, false, false);
        }

        public Vector2 GetSize()
        {
            return rect;
        }

        public void OnGameStart()
        {
            if (onSelectionStart != null)
            {
                onSelectionStart(tilesNum, data);
            }
        }

        void OnRanking()
        {
            if (onSelectionRanking != null)
            {
                onSelectionRanking(tilesNum, data);
            }
        }

        public Transform GetHeartTarget()
        {
            return heartTarget;
        }
    }

}
