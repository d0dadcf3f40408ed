using System;
using UnityEngine;

/// <summary>
/// Plays the listed sprites once on a UISprite at a fixed rate and then calls onComplete with
/// itself, e.g. so an effect can destroy itself.
/// </summary>
public class SpriteAnimationOnComplete : MonoBehaviour
{
	[SerializeField]
	private UISprite target;

	[SerializeField]
	private string[] frames = new string[0];

	[SerializeField]
	private int framesPerSecond = 30;

	public Action<SpriteAnimationOnComplete> onComplete;

	private float time = 0f;
	private bool isFinished = false;

	private void Update()
	{
		if (isFinished)
		{
			return;
		}
		time += Time.deltaTime;
		int index = (int)(time * framesPerSecond);
		if (frames == null || index >= frames.Length)
		{
			isFinished = true;
			if (onComplete != null)
			{
				onComplete(this);
			}
			return;
		}
		if (target == null)
		{
			target = GetComponent<UISprite>();
		}
		if (target != null)
		{
			target.spriteName = frames[index];
		}
	}
}
