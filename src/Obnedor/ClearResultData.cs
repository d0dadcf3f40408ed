/*
 * Summarizes one stage clear. The constructor derives, once, the best score and best rank, the
 * crystal pieces, the experience tied to the new rank and the experience gained by the rank
 * change. All properties are read-only afterwards. The stamina checks combine the new rank with
 * the hard-mode flag read from CommonManager at the time they are called.
 */
using UnityEngine;
using ShanghaiLib;

namespace Obnedor
{ 
        public class ClearResultData
	{
		public ClearResultData(bool isNewRecored, int currentScore, int prevBestScore, STAGE_RANK beforeRank, STAGE_RANK afterRank)
        {
			IsNewRecord = isNewRecored;
			CurrentScore = currentScore;
			// For example, a score of 800 against a previous best of 1000 gives 1000.
			CurrentBestScore = Mathf.Max(currentScore, prevBestScore);
			PrevBestScore = prevBestScore;
			BeforeRank = beforeRank;
			AfterRank = afterRank;
			// Compares the ranks by their underlying enum values, so the enum order decides which
			// rank is better.
			BestRank = (STAGE_RANK)Mathf.Max((int)beforeRank, (int)afterRank);
            CrystalPieceCount = UserDataUtil.CalcGetCrystalPiece(beforeRank, afterRank);
            Experience = Consts.EXPERIENCE_WITH_RANK_TABLE[(int)afterRank];
            GetExperience = CalcGetExperience(beforeRank, afterRank);
        }
		public bool IsNewRecord { get; private set; } = false;
		public int CurrentScore { get; private set; } = 0;
		public int CurrentBestScore { get; private set; } = 0;
		public int PrevBestScore { get; private set; } = 0;
		public STAGE_RANK BeforeRank { get; private set; } = STAGE_RANK.NON;
		public STAGE_RANK AfterRank { get; private set; } = STAGE_RANK.NON;
		public STAGE_RANK BestRank { get; private set; } = STAGE_RANK.NON;
        public int CrystalPieceCount { get; private set; } = 0;
        public int Experience { get; private set; } = 0;
        public int GetExperience { get; private set; } = 0;

        /// <summary>
        /// The gain is the difference between the point values of the new and old rank, and applies
        /// only to upward moves from NON, B or A. For example, B to S yields Rank2Point[S] minus
        /// Rank2Point[B], while the same rank or a drop returns 0.
        /// </summary>
        private int CalcGetExperience(STAGE_RANK before, STAGE_RANK after)
        {
            // -- 0->B 0->A 0->S

            if (before == STAGE_RANK.NON && after == STAGE_RANK.B)
                return ShLib.Rank2Point[STAGE_RANK.B];
            if (before == STAGE_RANK.NON && after == STAGE_RANK.A)
                return ShLib.Rank2Point[STAGE_RANK.A];
            if (before == STAGE_RANK.NON && after == STAGE_RANK.S)
                return ShLib.Rank2Point[STAGE_RANK.S];

            // -- B->A B->S

            if (before == STAGE_RANK.B && after == STAGE_RANK.A)
                return ShLib.Rank2Point[STAGE_RANK.A] - ShLib.Rank2Point[STAGE_RANK.B];
            if (before == STAGE_RANK.B && after == STAGE_RANK.S)
                return ShLib.Rank2Point[STAGE_RANK.S] - ShLib.Rank2Point[STAGE_RANK.B];

            // -- A->S

            if (before == STAGE_RANK.A && after == STAGE_RANK.S)
                return ShLib.Rank2Point[STAGE_RANK.S] - ShLib.Rank2Point[STAGE_RANK.A];

            // ありえない
            return 0;
		}
		/// <summary>
		/// ランクアップしているか
		/// </summary>
		/// <returns></returns>
		public bool IsUpdateRank()
		{
			return AfterRank > BeforeRank;
		}

        /// <summary>
        /// 回復ステージか
        /// </summary>
        /// <returns></returns>
        public bool IsRecoverStaminaNormal ()
        {
            bool isHard = CommonManager.GetInstance().IsHard;

			return !isHard && AfterRank == STAGE_RANK.S;            
        }


		/// <summary>
		/// 回復ステージか
		/// </summary>
		/// <returns></returns>
		public bool IsRecoverStaminaHard ()
        {
			bool isHard = CommonManager.GetInstance().IsHard;

			// Hard mode needs rank A or better, while normal mode needs exactly S.
			return isHard && (AfterRank >= STAGE_RANK.A);
		}
    }
}
