using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This is an empty behaviour with no logic of its own.
/// </summary>
public class UICommon : MonoBehaviour {
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
