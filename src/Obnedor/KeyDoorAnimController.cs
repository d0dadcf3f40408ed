using System;
using System.Collections;
using UnityEngine;

namespace Obnedor
{
	/// <summary>
	/// The keys and doors of the survival tower: a key lights for each share of the round done,
	/// and the doors open when it is cleared.
	/// </summary>
	public class KeyDoorAnimController : MonoBehaviour
	{
		[SerializeField]
		private GameObject[] keys = new GameObject[0];

		[SerializeField]
		private Animator doorAnimator;

		[SerializeField]
		private string openTrigger = "Open";

		// How long the doors take to open.
		[SerializeField]
		private float openDuration = 1f;

		/// <summary>
		/// Lights one key for each full share of completion (0 to 1).
		/// </summary>
		public void UpdateProgress(float completion)
		{
			int lit = Mathf.FloorToInt(Mathf.Clamp01(completion) * keys.Length);
			for (int i = 0; i < keys.Length; i++)
			{
				if (keys[i] != null)
				{
					keys[i].SetActive(i < lit);
				}
			}
		}

		/// <summary>
		/// Opens the doors and runs onOpened when they are open.
		/// </summary>
		public void OpenDoors(Action onOpened)
		{
			if (doorAnimator != null)
			{
				doorAnimator.SetTrigger(openTrigger);
			}
			StartCoroutine(WaitOpen(onOpened));
		}

		private IEnumerator WaitOpen(Action onOpened)
		{
			yield return new WaitForSeconds(openDuration);
			if (onOpened != null)
			{
				onOpened();
			}
		}
	}
}
