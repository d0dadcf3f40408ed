/*
 * SeltaroDisplayObjectPair holds two display objects fixed at construction. SeltaroQuestionDisplay
 * switches between two sprite objects, showing the fuse one while isFuse is true and the seltaro
 * one otherwise. Pause only forwards its argument to isFuse.
 */
using UnityEngine;
using Obnedor;
using Obnedor.UniLib;
using ShanghaiLib;

public class SeltaroDisplayObjectPair
{
	public SeltaroDisplayObject seltaro1 { get; private set; }
	public SeltaroDisplayObject seltaro2 { get; private set; }

	public SeltaroDisplayObjectPair( SeltaroDisplayObject a, SeltaroDisplayObject b )
	{
		this.seltaro1 = a;
		this.seltaro2 = b;
	}
}

public class SeltaroQuestionDisplay : MonoBehaviour
{
	private GameObject seltaroSpriteObject = null;
	private GameObject fuseSpriteObject = null;

	private bool m_IsFuse = false;
	public bool isFuse
	{
		get
		{
			return m_IsFuse;
		}
		
		set
		{
			if (this.m_IsFuse == value) {
				return;
			}
			
			m_IsFuse = value;
			
			if(m_IsFuse)
			{
				seltaroSpriteObject.SetActive(false);
				fuseSpriteObject.SetActive(true);
			}
			else
			{
				seltaroSpriteObject.SetActive(true);
				fuseSpriteObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Must run before isFuse changes, or the setter dereferences null; the state it sets matches
	/// m_IsFuse starting false.
	/// </summary>
	public void SetSpriteObjects (GameObject seltaroSpriteObject, GameObject fuseSpriteObject)
	{
		this.seltaroSpriteObject = seltaroSpriteObject;
		this.fuseSpriteObject = fuseSpriteObject;
		
		this.seltaroSpriteObject.SetActive (true);
		this.fuseSpriteObject.SetActive (false);
	}
	
	public void Pause(bool isFuse)
	{
		this.isFuse = isFuse;
	}
}
