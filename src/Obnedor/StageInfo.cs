/*
 * Holds an area number and per-stage records parsed from server data, where the "stage" value is a
 * dictionary keyed "0", "1", … with one entry per stage in order. Two queries walk that list by
 * index to find hard-mode progress, returning 1-based stage numbers.
 */
using System.Collections.Generic;
using UnityEngine;
using Obnedor.UniLib;

namespace Obnedor
{
    public class StageInfo : ApiDataBase
    {
        public struct StageData
        {
            public int score;

            public int scoreHard;

            public int freePlay;

            public int freePlayHard;

            public int purchased;

            public StageData(int score, int scoreHard, int freePlay, int freePlayHard, int purchased)
            {
                this.score = score;
                this.scoreHard = scoreHard;
                this.freePlay = freePlay;
                this.freePlayHard = freePlayHard;
                this.purchased = purchased;
            }

            public override string ToString()
            {
                return string.Format("score:{0}, scoreHard:{1}, freePlay:{2}, feePlayHard:{3}, purchased:{4}", this.score, this.scoreHard, this.freePlay, this.freePlayHard, this.purchased);

            }
        }

        public StageInfo()
        {
            StageDataList = new List<StageData>();
        }

        public StageInfo(MFRequestData requestData) : base(requestData)
        {
            StageDataList = new List<StageData>();
            SetData(data);
        }

        public int Area { get; private set; }

        public List<StageData> StageDataList { get; private set; }

        /// <summary>
        /// サーバから取得したデータを共通オブジェクトに格納します。
        /// </summary>
        /// <param name="data"></param>
        public void SetData(Dictionary<string, object> data)
        {
            // "area" and "stage" are required and throw KeyNotFoundException when missing; each
            // field inside a stage is optional and defaults to 0.
            Area = data["area"].ToInt(0);
            Dictionary<string, object> stageList = data["stage"].ToSimpleDictionary();

            // Stage keys must be contiguous indexes, and records are appended, so list position i
            // is stage i+1.
            for (int i = 0; i < stageList.Count; i++)
            {
                Dictionary<string, object> stage = stageList[i.ToString()].ToSimpleDictionary();

                int score = 0;
                if (stage.ContainsKey("score"))
                {
                    score = stage["score"].ToInt(0);
                }
                int scoreHard = 0;
                if (stage.ContainsKey("score_hard"))
                {
                    scoreHard = stage["score_hard"].ToInt(0);
                }
                int freePlay = 0;
                if (stage.ContainsKey("freeplay"))
                {
                    freePlay = stage["freeplay"].ToInt(0);
                }
                int freePlayHard = 0;
                if (stage.ContainsKey("freeplay_hard"))
                {
                    freePlayHard = stage["freeplay_hard"].ToInt(0);
                }
                int purchased = 0;
                if (stage.ContainsKey("purchased"))
                {
                    purchased = stage["purchased"].ToInt(0);
                }

                StageDataList.Add(new StageData(score, scoreHard, freePlay, freePlayHard, purchased));
            }
        }
        
        /// <summary>
        /// Returns the 1-based number of the first stage whose hard score is 0, or the stage count
        /// when every stage has one. For hard scores [500, 0, 300] it returns 2, for [500, 400] it
        /// returns 2, and an empty list returns 0.
        /// </summary>
        public int GetCurrentHardStage()
        {
            int currentStage = 1;
            bool found = false;
            
            for (int i = 0; i < StageDataList.Count; i++)
            {
                if (StageDataList[i].scoreHard == 0)
                {
                    currentStage = i + 1;
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                currentStage = StageDataList.Count;
            }
            
            return currentStage;
        }
        
        /// <summary>
        /// Returns the 1-based number of the last stage with a positive hard score, or 1 when none
        /// has one or the list is empty. For hard scores [500, 0, 300] it returns 3.
        /// </summary>
        public int GetMaxHardStage()
        {
            int maxStage = 1;

            for (int i = 0; i < StageDataList.Count; i++)
            {
                if (StageDataList[i].scoreHard > 0)
                {
                    maxStage = i + 1;
                }
            }
            
            return maxStage;
        }
    }
}
