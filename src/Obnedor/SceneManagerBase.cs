using UnityEngine;

namespace Obnedor
{
	/// <summary>
	/// Base of every scene's manager (see SceneBase).
	/// </summary>
	public abstract class SceneManagerBase : MonoBehaviour
	{
	}
}
