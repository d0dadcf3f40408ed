/*
 * Animates a loading label. Every animationTime seconds the label shows loadingText followed by
 * the next entry of loadingAnimationText, wrapping back to the first entry.
 */
using UnityEngine;

/// <summary>
/// LoadingTextの文字変化させるスクリプト
/// </summary>
public class LoadingTextAnimation : MonoBehaviour {
	[SerializeField]
	private UILabel loadingLabel;

	[SerializeField]
	private string loadingText;

	[SerializeField]
	private string[] loadingAnimationText;
	
	[SerializeField]
	private float animationTime;

	private float nextAnimationTime;

	private string loading
	{
		get 
		{
			return loadingLabel.text;
		}
		set
		{
			loadingLabel.text = loadingText + value;
		}
	}

	//配列の長さでループさせる
	private int _current;
	private int current
	{
		get { return _current; }
		// Wraps the index, so with 3 entries, assigning 3 stores 0. An empty array makes the
		// modulo throw a divide-by-zero exception.
		set { _current = value % loadingAnimationText.Length; }
	}
	
	void Start () 
	{
		nextAnimationTime = Time.time;

		current = 0;
	}
	
	void Update () 
	{
		// nextAnimationTime starts at Time.time in Start, so the first Update in a later frame
		// already shows entry 0.
		if (Time.time > nextAnimationTime)
		{
			LoadingTextUpdate();
			nextAnimationTime = Time.time + animationTime;//アニメーションの切り替え速度
		}
	}
	
	void LoadingTextUpdate()
	{
		loading = loadingAnimationText[current++];
	}
}
