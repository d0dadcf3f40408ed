using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Steps a UITexture through textureList at fps frames per second, timed with RealTime so it keeps
/// running when time is scaled. It can also set each frame's depth from depthList and snap the
/// size. Init must succeed before Play takes effect; Start runs Init and, with autoPlay, Play.
/// Callbacks registered by index fire right after that texture is shown. Without loop, playback
/// stops on reaching the last texture.
/// </summary>
public class UITextureAnimation : MonoBehaviour
{
	public Texture[] textureList;
	public string[] textureNameList;

	// Use depth 
	public bool updateDepth = false;
	public int[] depthList;

	public bool loop = false;

	// true at playing animation
	protected bool playing;
	// true if it can play animation
	protected bool playPossible;
	// index
	protected int index;
	// passed time after animation updated
	protected float deltaTime;
	// Target texture
	protected UITexture target;

	// animation fps
	public int fps = 30;
	// update size automatically
	public bool snap = true;
	// true:animation start after Start
	public bool autoPlay = true;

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
			target = GetComponent<UITexture>();
		}

		// Depth needs exactly one entry per texture. Any failed check leaves playPossible false,
		// so Play then returns false.
		if (target == null || textureList == null || textureList.Length == 0 || (updateDepth && (depthList == null || depthList.Length != textureList.Length)))
		{
			playPossible = false;
			playing = false;
			return;
		}

		if (snap)
		{
			target.MakePixelPerfect();
		}

		if (updateDepth)
		{
			SetDepth(depthList[0]);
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
		deltaTime = 0f;
		if (update){
			// At the last slot, NextTexture sets playing to loop, so the wrap to the first texture
			// happens only when loop is true; otherwise nothing changes. playing is cleared below
			// either way.
			index = textureList.Length - 1;
			NextTexture();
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
		
		var cycle = (1.0f / fps);
		// Advances at most one texture per Update and carries the remainder forward; e.g. at 30
		// fps (cycle ≈0.033) a 0.05 s frame shows one texture and keeps ≈0.017. An fps of zero
		// makes cycle infinite, so nothing advances.
		if (cycle <= deltaTime)
		{
			deltaTime -= cycle;

			NextTexture();

			// Checking playing skips callbacks on the step where a non-looping animation stops.
			if(playing && callbackList.Count > 0){
				if(callbackList.ContainsKey(index)){
					callbackList[index]();
				}
			}
		}
	}

	protected virtual void NextTexture()
	{
		// Example with 3 textures and loop false: index starts at 0, so steps show textures 1 and
		// then 2. The next step finds index 2, clears playing and leaves the last texture showing.
		if (index == textureList.Length - 1)
		{
			playing = loop;
		}
		
		if (!playing)
		{
			return;
		}

		index++;
		index = index % textureList.Length;

		target.mainTexture = textureList[index];

		if(updateDepth){
			target.depth = depthList[index];
		}

		if(snap){
			target.MakePixelPerfect ();
		}
	}

	public void SetDepth(int depth){
		if(target != null){
			target.depth = depth;
		}
	}

	public void SetDepthList(int[] newList){
		if(newList == null || newList.Length == 0){
			return;
		}
		
		depthList = new int[newList.Length];
		for(int i = 0; i < newList.Length; i++){
			depthList[i] = newList[i];
		}
		
		// Re-running Init checks the new list against textureList and applies its first depth.
		Init ();
	}
	
	/// <summary>
	/// アニメションパーツが止まった時に切り替えるテクスチャの初期化メソッド.
	/// </summary>
	/// <returns>The first texture.</returns>
	/// <param name="texture">Texture.</param>
	public bool SetFirstTexture(Texture texture){

		if(target == null){ 
			target = GetComponent<UITexture>();
		}
		if(target == null){
			return false;
		}
		//値が渡されてこなかった場合はListの最初をデフォルトにしておく.
		if(texture == null && textureList != null 
			&& textureList.Length > 0 && textureList[0] != null
		   ){
			// A null texture falls back to the first listed one. If the list has none, the else
			// branch assigns null.
			target.mainTexture = textureList[0];
		}
		else{
			target.mainTexture = texture;
			target.MarkAsChanged();
		}
		return true;
	}

	/// <summary>
	/// Sets the callback.
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="callback">Callback.</param>
	public void SetCallback(int index, System.Action callback){
		//存在チェック＆例外処理.
		if(index < 0 || callback == null){
			return;
		}

		if(callbackList.ContainsKey(index)){
			// A second callback for the same index is chained onto the existing delegate, so both
			// run in order.
			callbackList[index] += callback;
		}
		else{
			callbackList[index] = callback;
		}
	}

	[ContextMenu("ConvertToString")]
	public void ConvertToStringList(){
		if(textureList != null && textureList.Length > 0){
			textureNameList = new string[textureList.Length];
			for(int i = 0; i < textureList.Length; i++){
				// Entries whose texture is null keep a null name.
				if(textureList[i] != null){
					textureNameList[i] = textureList[i].name;
				}
			}
		}
	}

}
