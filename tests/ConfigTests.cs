/*
 * Checks the config system twice: as the TestConfigSystem scene loads it, and as a second
 * encrypted instance added to the running App. Lookups of missing rows or tables give null and log
 * one error each, in call order.
 */
using Framework;
using UnityEngine;
using Xunit;

/// <summary>F1: config tables, plain as TestConfigSystem reads them and AES-encrypted from tests/Config.</summary>
public class ConfigTests
{
    [Fact]
    public void TestConfigSystemReadsRowsTablesAndReportsMissingOnes()
    {
        Harness.Launch("TestConfigSystem");
        Assert.Contains("lang[1]: 10=Hello, world!, 40=你好，世界！", Harness.Logs);
        Assert.Empty(Harness.Errors);
        Assert.True(App.Config.GetJson("lang").ContainsKey("1"));
        Assert.Equal("Hello, world!", App.Config.GetJson("lang", 1)["10"]);
        Assert.Null(App.Config.GetJson("lang", "nope"));
        Assert.Null(App.Config.GetJson("nope"));
        // Both errors must appear, in the order of the two lookups above, and no others.
        Assert.Equal(new[] { "Error: json data not found: lang[nope]", "Error: json table not found: nope" }, Harness.Errors);
    }

    [Fact]
    public void EncodedTablesAreDecrypted()
    {
        Harness.Launch("TestConfigSystem");
        var config = App.Instance.gameObject.AddComponent<ConfigSystem>();
        // The path is relative to the working directory of the test run, so it reaches
        // tests/Config.
        config.configPath = "../../tests/Config/";
        config.encoded = true;
        App.Instance.AddSystem(config, "secret");
        // The table loads asynchronously, so Prepared is only checked after this wait.
        Engine.Wait(0.2f);
        Assert.True(config.Prepared);
        Assert.Equal("hidden", config.GetJson("secret", 1)["text"]);
        // Text and file encryption must each round-trip through their decrypt methods, non-ASCII
        // text included.
        Assert.Equal("hidden 中", config.DecryptString(config.EncryptString("hidden 中")));
        Assert.Equal("hidden", Common.Bytes2String(config.Decrypt(config.EncryptFile("hidden"))));
        Assert.Empty(Harness.Errors);
    }
}
