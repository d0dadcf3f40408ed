/*
 * Extends the score display so that every DrawScore also refreshes a total-score label taken from
 * the unlimited scene manager.
 */
using UnityEngine;

namespace Obnedor
{
    public class GameControllerScoreUnlimited : GameControllerScore
    {
        [SerializeField]
        private UILabel TotalScorelabel;
        [SerializeField]
        private Unlimited_ShanghaiSceneManager sceneManager;

        public void UpdateTotalScore()
        {
            TotalScorelabel.text = sceneManager.TotalScore.ToString();
        }

        public override void DrawScore(int score)
        {
            base.DrawScore(score);
            UpdateTotalScore();
        }
    }
}
