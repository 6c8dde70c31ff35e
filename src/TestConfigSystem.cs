/*
 * After the app starts, looks up one config row by table and id and prints two of its fields; all
 * four values are editable strings.
 */
using UnityEngine;
using System.Collections;
using Framework;

public class TestConfigSystem : MonoBehaviour {
    public string table = "lang";
    public string id = "1";
    public string field1 = "10";
    public string field2 = "40";

	IEnumerator Start () {
        yield return App.WaitStart();
        var json = App.Config.GetJson(table, id);
        print(string.Format("{0}[{1}]: {2}={3}, {4}={5}", 
            table, id, 
            field1, json[field1],
            field2, json[field2]));
	}
}
