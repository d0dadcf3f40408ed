/*
 * Base stage popup that keeps its window from opening until stage data has been set and the view
 * updated. Subclasses fill in the title and score hooks and set nextScene. GoToShanghaiScene then
 * passes the stage data on through the common manager's next-scene parameters.
 */
using UnityEngine;

namespace Obnedor
{
	public class StageSelectPopup : SimpleTwoButtonPopup
	{
		[SerializeField] protected UILabel stageNameLabel;
		[SerializeField] protected UILabel bestScoreLabel;
		[SerializeField] protected UISprite arrow;
		[SerializeField] protected Collider[] disableObjects;

		protected StageDataColumn data;

		protected string nextScene;
		protected bool isPushStart = false;
		protected bool isFinishCommunication = false;
		
		/// <summary>
		/// The window open is held first, and UpdateView releases it once the view is filled in. In
		/// the StageSelectVer2 scene, the loading display is hidden after the open finishes.
		/// </summary>
		public virtual StageDataColumn StageDataColumn {
			set{
				window = GetComponent<UIWindow>();
				window.IsStopOpen = true;
				var scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
				if( scene.name == "StageSelectVer2"){
					StageSelectVer2SceneManager sceneManager = ShanghaiTools.FindObject<StageSelectVer2SceneManager>();
					OnOpenFinish = delegate(){
						sceneManager.EnableLoadingDisplay(false);
					};
				}
				this.data = value;
				UpdateView();
			}
		}
		
		protected virtual void UpdateView ()
		{
			UpdateTitle ();
			UpdateScore ();
			UpdateShowArrow ();
			window.IsStopOpen = false;
			window.Play ();
		}
		
		/// <summary>
		/// Empty hooks here; subclasses write the stage name and best score into them.
		/// </summary>
		protected virtual void UpdateTitle ()
		{

		}
		
		protected virtual void UpdateScore ()
		{

		}
		
		protected void UpdateShowArrow ()
		{
			// The arrow shows only while the boot flag is set, and the flag is cleared right away,
			// so the arrow appears once.
			bool showArrow = PlayerPrefsManager.IsBootSeltaroScale ();
			arrow.gameObject.SetActive (showArrow);
			PlayerPrefsManager.SetBootSeltaroScale (false);
		}
		
		protected void DisableOperation ()
		{
			foreach (Collider collider in disableObjects) {
				collider.enabled = false;
			}
		}
		
		protected virtual void GoToShanghaiScene ()
		{
			CommonManager manager = CommonManager.GetInstance ();
			// Any earlier entry is removed first, so adding this stage's data does not hit a
			// duplicate key.
			bool isFind = manager.nextSceneParm.ContainsKey (NextSceneParamKey.StageLevelParam);
			if (isFind) {
				manager.nextSceneParm.Remove (NextSceneParamKey.StageLevelParam);
			}
			manager.nextSceneParm.Add (NextSceneParamKey.StageLevelParam, data);
			SceneBase baseManager = ShanghaiTools.FindObject<SceneBase>();
			// The popup is destroyed once the scene change callback fires.
			baseManager.SceneChange (nextScene, true, delegate {
				if(gameObject != null)
				{
					Destroy(gameObject);
				}
			});
		}
		
		protected void FadeIn ()
		{
			SceneBase baseManager = ShanghaiTools.FindObject<SceneBase>();
			baseManager.SendMessage ("FadeIn");
		}
		
		/// <summary>
		/// Only waits 0.63 seconds; callers run it as a coroutine to delay what comes after.
		/// </summary>
		protected System.Collections.IEnumerator FadeOut ()
		{
			yield return new WaitForSeconds (0.63f);
		}
	}
}
