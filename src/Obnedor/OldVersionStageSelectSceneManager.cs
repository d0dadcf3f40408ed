/*
 * Scene manager with no members beyond what SceneBase provides.
 */
using UnityEngine;
using Obnedor;

namespace Obnedor
{
	public class OldVersionStageSelectSceneManager : SceneBase
	{

	}
}
