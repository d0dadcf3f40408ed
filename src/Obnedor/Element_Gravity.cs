using UnityEngine;

namespace Obnedor
{
	/// <summary>
	/// One floating particle of the title screen. Its TitleParticle children move it upward;
	/// when one sets isFinish the particle starts again from a random point below the screen.
	/// </summary>
	public class Element_Gravity : MonoBehaviour
	{
		public bool isFinish = false;

		// The range a particle starts again in; z picks its depth (size, speed and shade).
		[SerializeField]
		private Vector3 respawnMin = new Vector3(-480f, -400f, 0f);

		[SerializeField]
		private Vector3 respawnMax = new Vector3(480f, -400f, 1f);

		private void Start()
		{
			InitializeParticles();
		}

		private void Update()
		{
			if (!isFinish)
			{
				return;
			}
			isFinish = false;
			transform.localPosition = new Vector3(
				Random.Range(respawnMin.x, respawnMax.x),
				Random.Range(respawnMin.y, respawnMax.y),
				Random.Range(respawnMin.z, respawnMax.z));
			InitializeParticles();
		}

		private void InitializeParticles()
		{
			foreach (TitleParticle particle in GetComponentsInChildren<TitleParticle>())
			{
				particle.Initialize();
			}
		}
	}
}
