/*
 * Exercises the framework's JSON layer, its reflection-based serialization and its crypto helpers
 * as plain in-process calls, without launching the program. Each fact builds a value, encodes or
 * round-trips it, and checks both the text and the decoded types, so a change to number typing,
 * key order or field selection fails here.
 */
using System;
using System.Collections.Generic;
using Framework;
using Xunit;

/// <summary>F3: the project's JSON, serialization and crypto, as TestJson.cs calls them.</summary>
public class JsonTests
{
    public class Bag
    {
        public List<int> list = new List<int>();
        public Dictionary<string, int> dict = new Dictionary<string, int>();
        public Dictionary<int, string> byId = new Dictionary<int, string>();
        public string name;
    }

    /// <summary>
    /// A package with a static sid; the serialized text must carry that value as "_id" while the
    /// static field itself stays out of the output.
    /// </summary>
    class CPing : PJson
    {
        public static string sid = "77";
        public Dictionary<string, string> dict = new Dictionary<string, string> { { "k", "v" } };
        public List<int> list = new List<int> { 1, 2 };
        public float f = 1.5f;
    }

    [Fact]
    public void JsonObjectRoundTripKeepsOrderAndNesting()
    {
        var j = new JsonObject();
        j.Add("2", "中国人");
        j["age"] = 1;
        // Nests an object and an array that holds a null, so the round trip also covers nesting
        // and null elements.
        j["inner"] = new JsonObject { { "b", true }, { "a", new JsonArray { 1, "x", null } } };
        var text = j.ToString();
        var back = JSON.DeserializeObject<JsonObject>(text);
        Assert.Equal(text, back.ToString());
        // Integer index 0 reads the first-added key "2", which shows that insertion order survives
        // the round trip and keys are not sorted.
        Assert.Equal("中国人", back[0]);
        // Whole numbers decode as long, and the check below shows that fractional ones decode as
        // double.
        Assert.Equal(1L, back["age"]);
        Assert.Equal("x", ((JsonArray)((JsonObject)back["inner"])["a"])[1]);
        Assert.IsType<double>(JSON.DeserializeObject("1.25"));
    }

    [Fact]
    public void SerializationRoundTripsListsAndDictionaries()
    {
        var bag = new Bag { name = "n" };
        bag.list.AddRange(new[] { 3, 4 });
        bag.dict["x"] = 5;
        bag.byId[7] = "seven";
        var json = Serialization.ToJson(bag);
        var back = Serialization.FromJson<Bag>(json);
        Assert.Equal(new[] { 3, 4 }, back.list);
        Assert.Equal(5, back.dict["x"]);
        Assert.Equal("seven", back.byId[7]);
        // A null string field is still null after a round trip and does not become empty.
        Assert.Null(Serialization.FromJson<Bag>(Serialization.ToJson(new Bag())).name);
        var over = new Bag { name = "old" };
        // Overwrite sets only the fields present in the text: name changes, and the list keeps its
        // contents, which here means it stays empty.
        Serialization.FromJsonOverwrite("{\"name\":\"new\"}", over);
        Assert.Equal("new", over.name);
        Assert.Empty(over.list);
    }

    [Fact]
    public void NetPackageSerializesWithItsId()
    {
        var text = JSON.SerializeObject(new CPing());
        Assert.Contains("\"_id\":\"77\"", text);
        Assert.Contains("\"dict\":{\"k\":\"v\"}", text);
        Assert.Contains("\"list\":[1,2]", text);
        Assert.DoesNotContain("sid", text);
    }

    [Fact]
    public void CryptoMatchesKnownValues()
    {
        var src = Common.String2Bytes("this is gallaza");
        // The key is 32 bytes and the IV 16 bytes, the sizes that AES-256-CBC takes.
        var crypt = CryptFactory.Create("aes-256-cbc", Common.String2Bytes("12345678901234567890123456789012"), Common.String2Bytes("1234567890123456"));
        var enc = crypt.Encrypt(src);
        Assert.NotEqual(src, enc);
        Assert.Equal(src, crypt.Decrypt(enc));
        var abc = Common.String2Bytes("abc");
        // Fixed expected digests of "abc"; the hex is compared after removing the dashes that
        // BitConverter.ToString puts between bytes.
        Assert.Equal("900150983CD24FB0D6963F7D28E17F72", BitConverter.ToString(HashFactory.Create("md5").ComputeHash(abc)).Replace("-", ""));
        Assert.Equal("BA7816BF8F01CFEA414140DE5DAE2223B00361A396177A9CB410FF61F20015AD", BitConverter.ToString(CryptoUtility.SHA256(abc)).Replace("-", ""));
    }
}
