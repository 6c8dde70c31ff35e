/*
 * On Start, writes one message at each of Unity's log, warning and error levels.
 */
using UnityEngine;
using System.Collections;

public class TestUISystem : MonoBehaviour 
{
    IEnumerator Start()
    {
        _UIDebug();
        return null;
    }
    void _UIDebug()
    {
        Debug.Log("this is log!");
        Debug.LogWarning("this is warning!");
        Debug.LogError("this is error!");
    }
}
