/*
 * Supplies the manager prefabs that CommonManager instantiates at startup. The list comes from a
 * Resources asset named OptionalManagerSettings, loaded once and cached in a static field.
 */
using UnityEngine;

/// <summary>
/// DontDestroyOnLoadして生成しておきたいManagerを設定するScriptableObject
/// CommonManager から参照される
/// </summary>
public class OptionalManagerSettings : ScriptableObject {

    const string settingsAssetName = "OptionalManagerSettings";
    const string settingsPath = "UniLibSettings/Resources";
    const string settingsAssetExtension = ".asset";

    public GameObject[] prefabs;

    private static OptionalManagerSettings instance;

    private static OptionalManagerSettings Instance
    {
        get
        {
            if (instance == null)
            {
      
                instance = Resources.Load(settingsAssetName) 
                    as OptionalManagerSettings;
                if (instance == null)
                {
                    Debug.Log
                        ("OptionalManagersSetting Not Found");
                    // When the asset is missing, a fresh in-memory instance is used instead. Its
                    // prefabs field is unassigned, and CommonManager checks Prefabs for null
                    // before iterating.
                    instance = 
                        ScriptableObject.CreateInstance
                        <OptionalManagerSettings>();
                }
            }

            return instance;
        }
    }

    public static GameObject[] Prefabs
    {
        get
        {
            return Instance.prefabs;
        }
    }
}
