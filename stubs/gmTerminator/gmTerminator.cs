// Stand-in for the Android bridge gmTerminator (a device bridge): logs the message it would send
// to the Android side.
using UnityEngine;

public class gmTerminator
{
    public static gmTerminator gm = new gmTerminator();

    public void gmst_sendMsgToAndroid(string a, string b)
    {
        Debug.Log("gmTerminator: " + a + " " + b);
    }
}
