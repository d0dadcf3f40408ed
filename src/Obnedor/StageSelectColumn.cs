/*
 * List entry for one stage data file: it destroys itself when no file is assigned, labels itself
 * with a number read from the file's bytes and the asset name, and on click hands the file to the
 * "Shanghai" scene through the next-scene parameters.
 */
using UnityEngine;

namespace Obnedor {
	public class StageSelectColumn : MonoBehaviour {

		public TextAsset datFile; 

		public UILabel label ;

		// Use this for initialization
		void Start () 
		{
			if(datFile == null)
			{
				Destroy( this.gameObject);
				return;
			}

			// The number is zero-padded to three digits; e.g. 7 and an asset named stage give
			// "[007]stage".
			label.text = string.Format("[{0:D3}]{1}", ShanghaiLib.ShanghaiManager.getSeltaroNumFromDatFile(datFile.bytes), datFile.name);
		}
		

		
		private void OnMyClick()
		{
			var _commonManager = CommonManager.GetInstance();
			// The file travels to the next scene under StageLevelParam, so this must run before
			// the scene change.
			_commonManager.nextSceneParm.Add(NextSceneParamKey.StageLevelParam, datFile);
			SceneLoader.Create("Shanghai", SceneLoader.LoadType.Change);
		}


		
	}

} // end of namespace Obnedor
