/*
 * Holds two SeltaroObject references that are set in the constructor and read-only outside the
 * class.
 */
using UnityEngine;
using ShanghaiLib;

public class SeltaroObjectPair
{
	public SeltaroObjectPair(SeltaroObject a , SeltaroObject b)
	{
		this.seltaro1 = a;
		this.seltaro2 = b;
	}

	public SeltaroObject seltaro1 { get; private set; }
	public SeltaroObject seltaro2 { get; private set; }
}
