/*
 * Explains survival play before a round; closing this popup starts the game.
 */
using UnityEngine;

namespace Obnedor
{
	public class SurvivalExplainPopup : SimplePopup
	{
		private const int MAX_ROUND = 51;

		[SerializeField]
		private SwitchButton seltaroScalingSwitch;

		[SerializeField]
		private SwitchButton background3DSwitch;

		protected override void Start()
		{
			base.Start();
			SurvivalShanghaiSceneManager scene = ShanghaiTools.FindObject<SurvivalShanghaiSceneManager>();
			// The 3D switch turns the scene's 3D setting on or off as it changes.
			background3DSwitch.Callback = delegate(bool enable)
			{
				scene.SetEnable3d(enable);
			};
		}

		public override void OnClose()
		{
			StartGame();
		}

		private void StartGame()
		{
			ShanghaiTools.FindObject<SurvivalShanghaiSceneManager>().BeginGame();
			// Unity's == null is true for a destroyed object, so base.OnClose runs only if
			// starting the game left this popup alive.
			if (!(this == null))
			{
				base.OnClose();
			}
		}
	}
}
