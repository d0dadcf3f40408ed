/*
 * Closing this popup starts a new Speed stage and closes the window once the scene reports the
 * stage is ready. The 3D background switch is connected to the scene.
 */
namespace Obnedor
{
	/// <summary>
	/// Speed help popup.
	/// ヘルプボタンを押した時に表示するポップアップ用スクリプトです.
	/// Speedにのみのみ存在します.
	/// </summary>
	public class SpeedHelpPopup :SimplePopup
	{
		private const int MAX_ROUND = 51;

		[UnityEngine.SerializeField] private SwitchButton seltaroScalingSwitch;
		[UnityEngine.SerializeField] private SwitchButton background3DSwitch;
		
		protected override void Start ()
		{
			base.Start ();
			Speed_ShanghaiSceneManager scene = ShanghaiTools.FindObject<Speed_ShanghaiSceneManager>();
			// The switch callback turns 3D rendering on or off through the scene found at Start.
			background3DSwitch.Callback = delegate(bool enable){
				scene.SetEnable3d(enable);
			};
		}
		
		/// <summary>
		/// Closing does not close the window directly; StartGame closes it after the new stage is
		/// ready.
		/// </summary>
		public override void OnClose ()
		{
			StartGame();
		}

		private void StartGame ()
		{
			Speed_ShanghaiSceneManager scene = ShanghaiTools.FindObject<Speed_ShanghaiSceneManager>();
			scene.StartCoroutine (scene.NewStage (delegate() {
				// Checks whether the popup still exists, because it may have been destroyed before
				// the stage coroutine calls back.
				if(this != null){
					base.OnClose ();
				}
			}));
		}
	}
}
