using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays an optional one-shot sprite sequence, then loops a second sequence, with optional
/// per-frame depth.
/// </summary>
public class UISpriteAnimationLoop : MonoBehaviour
{
	public UISprite target;
	// Sprite names for one-time play
	public string[] firstOneTimeSprites;
	// Sprite names for loop play
	public string[] secondLoopSprites;

	// Use depth 
	public bool updateDepth = false;
	public int[] firstOneTimeDepthList;
	public int[] secondLoopDepthList;

	// true at playing animation
	protected bool playing;
	// true if it can play animation
	protected bool playPossible;
	// index
	protected int index;
	// passed time after animation updated
	protected float deltaTime;
	// state 0:onePlay, 1:loop, 2:finished
	protected int state;
	// total frame
	protected int frame;

	// animation fps
	public int fps = 30;
	// update size automatically
	public bool snap = true;
	// true:animation start after Start
	public bool autoPlay = true;

	// one play or not
	protected bool onetime = true;
	// loop play
	protected bool loop = true;

	protected Dictionary<int, System.Action> callbackList = new Dictionary<int, System.Action>();

	public virtual bool isPlaying
	{
		get { return playing; }
	}

	protected virtual void Start()
	{
		Init();
		if (autoPlay)
		{
			Play();
		}
	}

	public virtual void Init()
	{
		if (target == null)
		{
			target = GetComponent<UISprite>();
		}

		// With updateDepth on, a sequence is usable only if its depth list has exactly the same
		// length.
		onetime = firstOneTimeSprites != null && firstOneTimeSprites.Length > 0
                  && (!updateDepth || (firstOneTimeDepthList != null && firstOneTimeDepthList.Length > 0 && firstOneTimeSprites.Length == firstOneTimeDepthList.Length));
		loop = secondLoopSprites != null && secondLoopSprites.Length > 0
                 && (!updateDepth || (secondLoopDepthList != null && secondLoopDepthList.Length > 0 && secondLoopSprites.Length == secondLoopDepthList.Length));

		if (target == null || (!onetime && !loop))
		{
			playPossible = false;
			playing = false;
			return;
		}

		// State 0 plays the one-shot part, 1 loops; with no one-shot part, play starts in the
		// loop.
		state = (onetime ? 0 : 1);

		if (snap)
		{
			target.MakePixelPerfect();
		}

		if (updateDepth)
		{
			if (onetime)
			{
				SetDepth(firstOneTimeDepthList[0]);
			}
			else if (loop)
			{
				SetDepth(secondLoopDepthList[0]);
			}
		}

		playPossible = true;
	}

	public virtual bool Play()
	{
		playing = playPossible;
		return playing;
	}

	public virtual void Pause()
	{
		playing = false;
	}

	public virtual void Stop(bool update = false)
	{
		index = 0;
		frame = 0;
		deltaTime = 0.0f;
		if (update){
			if(onetime){
				state = 0;
				// Starting one before the first lets NextSpriteOneTime show index 0.
				index = -1;
				NextSpriteOneTime();
			}
			else if(loop){
				state = 1;
				// Starting one before the end lets NextSpriteLoop wrap to index 0.
				index = secondLoopSprites.Length - 1;
				NextSpriteLoop();
			}
		}
		playing = false;
	}

	protected virtual void Update()
	{
		if (playing)
		{
			OnUpdate();
		}
	}

	protected virtual void OnUpdate()
	{
		deltaTime += RealTime.deltaTime;

		// At 30 fps the cycle is about 0.033 s; fps of zero gives infinity, so frames never
		// advance.
		var cycle = (1.0f / fps);
		if (cycle <= deltaTime)
		{
			// Only one frame advances per Update even if several cycles have built up.
			deltaTime -= cycle;

			if(state == 0){
				NextSpriteOneTime();
			}
			else if (state == 1){
				NextSpriteLoop();	
			}
		
			// callback
			if(callbackList.Count > 0){
				// Callbacks key on the total frame count, which keeps rising through the loop, so
				// each fires at most once per play until Stop resets it.
				if(callbackList.ContainsKey(frame)){
					callbackList[frame]();
				}
			}
		}
	}

	protected virtual void NextSpriteOneTime()
	{
		// Index is incremented before use: a fresh play goes on from index 0, the sprite at rest,
		// whose depth Init sets.
		index++;
		frame++;
		if (index == firstOneTimeSprites.Length)
		{
			// After the one-shot part, state moves to loop, or to finished when there is no loop.
			state = loop ? 1 : 2;
			if(loop){
				index = secondLoopSprites.Length - 1;
				NextSpriteLoop();
			}
			return;
		}

		SetSprite(firstOneTimeSprites[index]);

		if(updateDepth){
			target.depth = firstOneTimeDepthList[index];
		}
		
		if(snap){
			target.MakePixelPerfect ();
		}
	}

	protected virtual void NextSpriteLoop()
	{
		index++;
		frame = (frame + 1);
		index = index % secondLoopSprites.Length;

		SetSprite(secondLoopSprites[index]);

		if(updateDepth){
			target.depth = secondLoopDepthList[index];
		}

		if(snap){
			target.MakePixelPerfect ();
		}
	}

	protected virtual void SetSprite(string spriteName)
	{
		target.spriteName = spriteName;
	}

	public void SetDepth(int depth){
		if(target != null){
			target.depth = depth;
		}
	}

	public void SetFirstOneTimeDepthList(int[] newList){
		if(newList == null || newList.Length == 0){
			return;
		}

		// The list is copied, then Init runs again so the new lengths are checked.
		firstOneTimeDepthList = new int[newList.Length];
		for(int i = 0; i < newList.Length; i++){
			firstOneTimeDepthList[i] = newList[i];
		}

		Init ();
	}

	public void SetSecondLoopDepthList(int[] newList){
		if(newList == null || newList.Length == 0){
			return;
		}
		
		secondLoopDepthList = new int[newList.Length];
		for(int i = 0; i < newList.Length; i++){
			secondLoopDepthList[i] = newList[i];
		}
		
		Init ();
	}

	/// <summary>
	/// Sets the callback. index it is frame
	/// </summary>
	/// <param name="frame">Frame.</param>
	/// <param name="callback">Callback.</param>
	public void SetCallback(int frame, System.Action callback){
		//存在チェック＆例外処理.
		if(frame < 0 || callback == null){
			return;
		}
		
		if(callbackList.ContainsKey(frame)){
			// Callbacks for the same frame are chained, not replaced.
			callbackList[frame] += callback;
		}
		else{
			callbackList[frame] = callback;
		}
	}
}
