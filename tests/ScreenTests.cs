/*
 * Plays through the launched program's pages by clicking object paths and reading the screen's
 * text dump, then checks the player's state. Play.Start gives a running game, Row builds the path
 * of a list row, and Play.Close is called between steps before the next clicks.
 */
using System.Linq;
using Framework;
using UnityEngine;
using Xunit;

/// <summary>The place page, the bag's thing rows and the shop, each through the launched program.</summary>
public class ScreenTests
{
    /// <summary>The path of row i of a list: rows share a name, so the later ones are "0#i".</summary>
    static string Row(string list, int i)
    {
        // For example, Row("places", 0) is "places/content/0" and Row("places", 3) is
        // "places/content/0#3".
        return list + "/content/0" + (i > 0 ? "#" + i : "");
    }

    [Fact]
    public void TravelAgesThePlayerAndLogsThePlaceAndAResumeListsEachPlaceOnce()
    {
        var g = Play.Start();
        int age = g.player.Age;
        Engine.Click("tabs/4");
        Engine.Click(Row("places", 1) + "/go");
        // Travelling moves to round 1 and ages the player by one year.
        Assert.Equal(1, g.round);
        Assert.Equal(age + 1, g.player.Age);
        var s = Engine.Screen();
        Assert.Contains("place/name: Market Town", s);
        Assert.Contains("place/round: Round 1", s);
        Engine.Click("tabs/0");
        Assert.Contains("You arrive at Market Town.", Engine.Screen());
        // After the relaunch on the same save the place list has rows up to index 8 and none at 9,
        // so nine places, each listed once.
        Harness.Relaunch();
        Engine.Click("BtnPlay");
        Play.Close();
        Engine.Click("tabs/4");
        s = Engine.Screen();
        Assert.Contains(Row("places", 8) + "/name: Imperial Capital", s);
        Assert.DoesNotContain(Row("places", 9), s);
    }

    [Fact]
    public void AppointingARoleAddsItAndLowersTheAppointValueOrShowsTheRefusal()
    {
        var g = Play.Start();
        var p = g.player;
        p.RoundAppointValue = 0;
        int value = p.AppointValue;
        var roles = g.place.roles;
        // cheap is the last role whose power fits the appoint value, and dear is the first whose
        // power exceeds it.
        int cheap = roles.FindLastIndex(r => r.Power <= value), dear = roles.FindIndex(r => r.Power > value);
        Engine.Click("tabs/4");
        Engine.Click(Row("roles", cheap) + "/appoint");
        Engine.Click("UIDialogAppoint/bg/BtnPositive");
        Assert.NotNull(p.GetAppoint(roles[cheap].tid));
        // The cost deducted equals the appointed role's Power.
        Assert.Equal(value - roles[cheap].Power, p.AppointValue);
        Engine.Click(Row("roles", dear) + "/appoint");
        Engine.Click("UIDialogAppoint/bg/BtnPositive");
        // The refusal leaves no appointment and shows its tip text.
        Assert.Null(p.GetAppoint(roles[dear].tid));
        Assert.Contains("text: Not enough influence.", Engine.Screen());
    }

    [Fact]
    public void FightingTheStrongestRoleHereCostsPowerAndIsLogged()
    {
        var g = Play.Start();
        var p = g.player;
        var enemy = g.place.roles[0];
        int power = p.Power;
        Engine.Click("tabs/4");
        Engine.Click(Row("roles", 0) + "/fight");
        // The fight is confirmed through the same UIDialogAppoint dialog used for appointing.
        Engine.Click("UIDialogAppoint/bg/BtnPositive");
        Assert.True(p.Power < power);
        Assert.Contains("You lost to " + enemy.Name, Engine.Screen());
    }

    [Fact]
    public void BagUsesBothKindsOfItemAndWearsOnePiecePerSlot()
    {
        var g = Play.Start();
        var p = g.player;
        p.AddThing("3006", 1);
        p.AddThing("6001", 1);
        p.AddThing("2002", 1);
        Play.Close();
        int health = p.Health, tonics = p.GetThingCount("3001");
        Engine.Click("tabs/1");
        // Rows by type: Iron Sword, Wooden Staff (one slot), Herbal Tonic, Antidote, coins, Snake Venom.
        Engine.Click(Row("bag", 2) + "/use");
        // The tonic adds 20 health and uses up one 3001.
        Assert.Equal(health + 20, p.Health);
        Assert.Equal(tonics - 1, p.GetThingCount("3001"));
        Play.Close();
        // Using this row removes both 3006 and 6001.
        Engine.Click(Row("bag", 3) + "/use");
        Assert.Empty(p.GetThings("3006"));
        Assert.Empty(p.GetThings("6001"));
        Play.Close();
        Engine.Click(Row("bag", 1) + "/equip");
        // Both pieces share a slot, so equipping the second takes the first off: 2002 ends up worn
        // and 2001 does not.
        Engine.Click(Row("bag", 0) + "/equip");
        Assert.True(((Equipment)p.GetThingByTid("2002")).IsOn);
        Assert.False(((Equipment)p.GetThingByTid("2001")).IsOn);
        var s = Engine.Screen();
        Assert.Contains(Row("bag", 0) + "/worn: Worn", s);
        // Only the worn row shows the "worn" label.
        Assert.DoesNotContain(Row("bag", 1) + "/worn", s);
    }

    [Fact]
    public void ShopBuysTheAmountChosenForItsPriceUsesUsableItemsAndRefusesWithoutMoney()
    {
        var g = Play.Start();
        var p = g.player;
        p.Money = 1000;
        Engine.Click("tabs/4");
        Engine.Click("BtnShop");
        // Row 1 is the Iron Sword, priced at 160.
        Engine.Click(Row("list", 1) + "/buy");
        Assert.Contains("name: Iron Sword", Engine.Screen());
        Engine.Click("BtnAdd");
        Engine.Click("BtnAdd");
        Engine.Click("BtnSub");
        // Two adds and one subtract give 2, so the amount starts at 1.
        Assert.Contains("num: [2]", Engine.Screen());
        Engine.Type("UIDialogBuy/num", "99");
        // Typing 99 is clamped to 6, the most that 1000 coins buy at 160 each (6 × 160 = 960).
        Assert.Contains("num: [6]", Engine.Screen());
        Engine.Type("UIDialogBuy/num", "3");
        Engine.Click("UIDialogBuy/BtnPositive");
        // 3 × 160 = 480 is charged, leaving 520.
        Assert.Equal(1000 - 3 * 160, p.Money);
        Assert.Equal(3, p.GetThingCount("2002"));
        Assert.Contains("text: Bought Iron Sword x3.", Engine.Screen());
        int health = p.Health, tonics = p.GetThingCount("3001");
        // Row 6 costs 30 and is used as soon as it is bought: health rises by 20 and the tonic
        // count does not change.
        Engine.Click(Row("list", 6) + "/buy");
        Engine.Click("UIDialogBuy/BtnPositive");
        Assert.Equal(1000 - 3 * 160 - 30, p.Money);
        Assert.Equal(health + 20, p.Health);
        Assert.Equal(tonics, p.GetThingCount("3001"));
        Play.Close();
        p.Money = 10;
        Engine.Click(Row("list", 1) + "/buy");
        // 10 coins buy none, so the amount is clamped to 0 and confirming changes neither money
        // nor items.
        Assert.Contains("num: [0]", Engine.Screen());
        Engine.Click("UIDialogBuy/BtnPositive");
        Assert.Equal(10, p.Money);
        Assert.Equal(3, p.GetThingCount("2002"));
    }
}
