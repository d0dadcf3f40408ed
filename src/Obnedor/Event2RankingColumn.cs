/*
 * Fills one row of an event ranking list. SetData writes the rank, the normalized nickname, a
 * score formatted by ranking type, and the best round for "infinity". It also shows the player's
 * level through a LevelView2, which is created under levelViewAnchor on first use and reused
 * afterwards. UpdateDepth forwards to that view once it exists.
 */
using UnityEngine;

namespace Obnedor
{
	public class Event2RankingColumn : UIBase
	{
		[SerializeField]
		UILabel rankLabel;
		[SerializeField]
		UILabel nickNameLabel;
		[SerializeField]
		UILabel scoreLabel;
		[SerializeField]
		GameObject levelViewAnchor;
		LevelView2 levelView;
		[SerializeField]
		UILabel bestRoundLabel;
	    [SerializeField]
		private UISprite[] frame;
		
		public Event2RankingData data { get; private set; }
		public int rank { get; private set; }
        public int kind { get; private set; }
		
		public void SetData(string type, int rank, Event2RankingData data, int kind = 0)
		{
			this.data = data;
			this.rank = rank;
            this.kind = kind;
			
			rankLabel.text = rank.ToString();
			nickNameLabel.text = UserDataUtil.NormalizeNickname(data.nick_name);
			
			// Only "infinity" and "survival" get the raw score here; any other type not matched
			// below leaves scoreLabel with its previous text.
			if(type.Equals("infinity") || type.Equals("survival"))
			{
                scoreLabel.text = data.score.ToString();
            }

            if (type.Equals("time_attack")){
                // For "time_attack", kind 0 shows the server value converted and formatted as a
                // time, and kind 1 shows the raw number; any other kind leaves the label
                // untouched.
                if (kind == 0) {
                    scoreLabel.text = BlackholeUtil.FormatTimeAttackTime(BlackholeUtil.ConvertTimeAttackPlayTimeFromServer(data.score));
                } else if (kind == 1) {
                    scoreLabel.text = data.score.ToString();
                }
            }
			
			// レベル
			if (levelView == null) {
				levelView = LevelView2.Create(levelViewAnchor);
				levelView.Init();
			}
			// Setting the point and then skipping puts the level view straight into its final
			// state with no level-up animation.
			levelView.SetLevelPoint(data.ex_point);
			levelView.SkipAnim(data.ex_point);

			// Infinity固有
			if(type.Equals("infinity"))
			{
				bestRoundLabel.text = data.best_round.ToString();
			}
            else if (type.Equals("time_attack"))
            {
            }
		}

		public void SetFrameColor(Color color)
		{
            if (frame == null || frame.Length == 0)
            {
                return;
            }

            foreach (var f in frame) 
            {
                f.color = color;
            }
		}

		public Color GetFrameColor()
		{
			if (frame == null || frame.Length == 0) {
                return Color.white;
			}
			
			// Treats all frames as one colour, as SetFrameColor sets them; gives white when there
			// are no frames.
			return frame [0].color;
		}
		
		public void UpdateDepth()
		{
            if (levelView != null)
            {
                levelView.UpdateDepth();
            }
		}
	}
}
