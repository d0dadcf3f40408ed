using UnityEngine;

/// <summary>
/// Holds a serialized string and has empty Start and Update, so it has no behaviour at runtime.
/// </summary>
public class TestJson : MonoBehaviour {

    public string Mydata;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
    void Update()
    {

    }
}
