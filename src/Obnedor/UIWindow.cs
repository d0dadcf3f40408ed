using System;
using System.Collections;
using UnityEngine;

namespace Obnedor
{
	/// <summary>
	/// A window that opens by itself after it is created and is destroyed once it has closed,
	/// running the WindowAnimationBase on the same object for both. IsStopOpen holds the opening
	/// until Play is called. onOpenFinish and onCloseFinish receive the window's GameObject.
	/// </summary>
	public class UIWindow : MonoBehaviour
	{
		private enum State
		{
			Closed,
			Opening,
			Opened,
			Closing,
		}

		public bool IsStopOpen;

		public event Action<GameObject> onOpenFinish;
		public event Action<GameObject> onCloseFinish;

		private State state = State.Closed;
		private bool isInitialized = false;
		private Coroutine openRoutine;

		private void Start()
		{
			InitializeAnimation();
			if (!IsStopOpen)
			{
				Play();
			}
		}

		/// <summary>
		/// Starts opening; does nothing once the window is opening, open or closing.
		/// </summary>
		public void Play()
		{
			if (state != State.Closed)
			{
				return;
			}
			InitializeAnimation();
			state = State.Opening;
			openRoutine = StartCoroutine(Open());
		}

		/// <summary>
		/// Closes the window, stopping an opening that has not finished. A second call while
		/// closing does nothing.
		/// </summary>
		public void Close()
		{
			if (state == State.Closing)
			{
				return;
			}
			if (openRoutine != null)
			{
				StopCoroutine(openRoutine);
				openRoutine = null;
			}
			state = State.Closing;
			StartCoroutine(CloseWindow());
		}

		private IEnumerator Open()
		{
			// One frame passes first, so components that subscribe in their Start see the finish.
			yield return null;
			WindowAnimationBase animation = GetComponent<WindowAnimationBase>();
			if (animation != null)
			{
				yield return StartCoroutine(animation.OpenAnimation());
			}
			state = State.Opened;
			openRoutine = null;
			if (onOpenFinish != null)
			{
				onOpenFinish(gameObject);
			}
		}

		private IEnumerator CloseWindow()
		{
			WindowAnimationBase animation = GetComponent<WindowAnimationBase>();
			if (animation != null)
			{
				yield return StartCoroutine(animation.CloseAnimation());
			}
			// Destroyed at the end of the frame, so the handlers still find the window.
			Destroy(gameObject);
			if (onCloseFinish != null)
			{
				onCloseFinish(gameObject);
			}
		}

		private void InitializeAnimation()
		{
			if (isInitialized)
			{
				return;
			}
			isInitialized = true;
			WindowAnimationBase animation = GetComponent<WindowAnimationBase>();
			if (animation != null)
			{
				animation.Initialize();
			}
		}
	}
}
