/*
 * Automates a sequence of selections: StartSpeedPlay spawns a helper object carrying the lists and
 * callback, and its coroutine Start passes the matching display object for each play-list entry to
 * the callback, one per frame, then destroys the helper.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


using ShanghaiLib;


public class DebugSpeedPlay : MonoBehaviour 
{
    static DebugSpeedPlay instance = null;
    List<SeltaroDisplayObject> hdoList;
    List<SeltaroObject> playList;

    Func<SeltaroDisplayObject, bool> onSelectSeltaro;

    private System.Collections.IEnumerator Start()
    {
        // Each seltaro must have a matching entry in hdoList; otherwise Find returns null and null is
        // passed to onSelectSeltaro.
        foreach (SeltaroObject seltaro in playList)
        {
            SeltaroDisplayObject selectHdo = hdoList.Find((obj) => { return obj.seltaroObject == seltaro; });
            onSelectSeltaro(selectHdo);
            // Waiting one frame lets each selection take effect before the next one.
            yield return null;
        }

        Destroy(gameObject);
    }

    public static void StartSpeedPlay(
        Func<SeltaroDisplayObject, bool> onSelectSeltaro,
        List<SeltaroDisplayObject> hdolist,
        List<SeltaroObject> playList)
    {
        if (instance != null)
            return;

        // Start runs after this method returns, so the fields assigned below are already set when
        // the loop begins.
        var gameObject = new GameObject("speedPlay");
        instance = gameObject.AddComponent<DebugSpeedPlay>();
        instance.playList = playList;
        instance.hdoList = hdolist;
        instance.onSelectSeltaro = onSelectSeltaro;
    }
}
