using UnityEngine;

namespace Obnedor
{
	/// <summary>
	/// Sits on each scene's manager and frees what the previous scene left loaded once the new
	/// scene has started.
	/// </summary>
	public class ResourceUnloader : MonoBehaviour
	{
		private void Start()
		{
			Resources.UnloadUnusedAssets();
			System.GC.Collect();
		}
	}
}
