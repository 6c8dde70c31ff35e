/*
 * Prints the results of framework utilities after the app starts: building and reparsing a
 * JsonObject, JsonUtility round trips, AES-256-CBC encryption, SHA-256 hashing with Base64, and
 * reading a static field through TypeCache. TestJson is the plain type these checks use.
 */
using UnityEngine;
using System.Collections;
using System.Reflection;
using Framework;
using System.Collections.Generic;

public class TestJson
{
    public int i;
    public bool b;
    public string s;
    public float f;
    /// <summary>
    /// Static, so JsonUtility skips it; only the TypeCache lookup below reads it.
    /// </summary>
    public static int x = 1000;
}

public class TestApp : MonoBehaviour
{
    public RectTransform rt;

	IEnumerator Start ()
	{
        yield return App.WaitStart();

        // Json
        var j = new JsonObject();
        j.Add("2", "中国人");
        j["3"] = "这个";
        j["age"] = 1;
        print(j.ToString());

        var ret = JSON.DeserializeObject<JsonObject>(j.ToString());
        print(ret.GetType());
        print(ret["2"]);

        var age = (int)j["age"];
        print("age:" + age);

        var test = JsonUtility.FromJson<TestJson>("{\"i\": \"1\", \"b\":\"2\", \"s\":\"3\", \"f\":\"4.2\"}");
        print(string.Format("{0} {1} {2} {3}", test.i, test.b, test.s, test.f));

        print(JsonUtility.ToJson(test, prettyPrint: true));
        var dict = new Dictionary<string, string>();
        dict.Add("a", "445");
        dict.Add("1", "afsdaf");
        print(JsonUtility.ToJson(dict, prettyPrint: true));

        var src = Common.String2Bytes("this is gallaza");
        // AES-256 takes a 32-byte key and CBC a 16-byte IV; these strings have 32 and 16 ASCII
        // characters.
        var key = Common.String2Bytes("12345678901234567890123456789012");
        var iv = Common.String2Bytes("1234567890123456");
        var crypt = CryptFactory.Create("aes-256-cbc", key, iv);
        var dest = crypt.Encrypt(src);
        print(System.BitConverter.ToString(dest));

        string hashType = "sha256";
        dest = HashFactory.Create(hashType).ComputeHash(src);
        // SHA-256 yields 32 bytes, so this prints 32.
        print(dest.Length.ToString());
        print(System.BitConverter.ToString(dest));

        string code = Framework.CryptoUtility.ToBase64(dest);
        print(code);

        var member = TypeCache.Get(typeof(TestJson)).GetMember("x");
        // For a static field GetValue ignores its object argument, so passing the declaring Type
        // still reads x, which is 1000.
        print("v:" + ((FieldInfo)member).GetValue(member.DeclaringType).ToString());
        Debug.Log("decl:" + member.DeclaringType.ToString());
    }

	void Update ()
    {
		
	}
}
