/*
 * Base for the my-page scene; PlayBGM starts the StageSelect background music through the common
 * manager's BGMManager.
 */
using UnityEngine;
using ShanghaiLib;
using Obnedor;

namespace Obnedor
{
	public abstract class MyPageSceneManagerBase : SceneBase
	{

		protected void PlayBGM()
		{
			BGMManager bgm = commonManager.GetOptionManager<BGMManager>();
			bgm.StartBGM(BGMManager.BGMType.StageSelect, true, true);
		}

		void OnApplicationPause(bool pause)
		{
		}
	}
}
