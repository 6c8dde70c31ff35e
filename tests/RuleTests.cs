/*
 * Starts a game and calls rule methods directly: appointment cost and refusals, fight results and
 * counters, the damage bands of the private CheckHurt through reflection, and the relation-flag
 * diff. The expected numbers depend on the game's role data for the tids used.
 */
using System.Collections.Generic;
using System.Reflection;
using Framework;
using Xunit;

/// <summary>Rules of appointments, fights, hurt and relations, on a running game.</summary>
public class RuleTests
{
    [Fact]
    public void AppointCostsAndRefusals()
    {
        var g = Play.Start();
        var p = g.player;
        var weak = RoleSystem.active.GetRole("102");
        // The cost depends on the target round: 18 for three rounds ahead, 6 for a past round, and
        // 60 both twenty rounds ahead and at int.MaxValue, so the cost tops out at 60 even at the
        // largest round.
        Assert.Equal(18, RoleAppoint.NeedPower(weak, g.round + 3));
        Assert.Equal(6, RoleAppoint.NeedPower(weak, g.round - 5));
        Assert.Equal(60, RoleAppoint.NeedPower(weak, g.round + 20));
        Assert.Equal(60, RoleAppoint.NeedPower(weak, int.MaxValue));
        // A refusal comes back as a G.S message, while success is the empty string.
        Assert.Equal(G.S(2010), p.Appoint(RoleSystem.active.GetRole("136"), g.round + 5));
        int value = p.AppointValue;
        Assert.Equal("", p.Appoint(weak, g.round + 3));
        Assert.Equal(value - 18, p.AppointValue);
        // Appointing the same role for the same round a second time is refused with a different
        // message.
        Assert.Equal(G.S(2011), p.Appoint(weak, g.round + 3));
        var a = p.GetAppoint("102", g.round + 3);
        // FightAppointed sets the appointment's power to 0 and gives the 18 back, restoring the
        // starting value.
        p.FightAppointed(a);
        Assert.Equal(0, a.Power);
        Assert.Equal(value, p.AppointValue);
    }

    [Fact]
    public void FightIsWonOnlyByMorePower()
    {
        var g = Play.Start();
        var p = g.player;
        var weak = RoleSystem.active.GetRole("101");
        // Fight returns 0 for a win and 1 for a loss, and it counts each result under "win" or
        // "lose".
        Assert.Equal(0, p.Fight(weak));
        Assert.Equal(1, g.GetStat("win"));
        var strong = RoleSystem.active.GetRole("104");
        int power = p.Power;
        Assert.Equal(1, p.Fight(strong));
        Assert.InRange(power - p.Power, 1, 12);
        // Makes the player's power equal to weak's; equal power loses, which brings "lose" to 2.
        p.AddPower(weak.Power - p.Power);
        Assert.Equal(1, p.Fight(weak));
        Assert.Equal(2, g.GetStat("lose"));
        power = p.Power;
        p.AddThing("1002", 1);
        // Taking item 1002 adds 30 power.
        Assert.Equal(power + 30, p.Power);
    }

    [Fact]
    public void HurtGrowsWithTheEnemysLead()
    {
        Play.Start();
        var me = RoleSystem.active.GetRole("103");
        var enemy = RoleSystem.active.GetRole("109");
        // CheckHurt is non-public; it is called with the enemy and true, and it returns the health
        // change as a negative number.
        var hurt = typeof(Role).GetMethod("CheckHurt", BindingFlags.NonPublic | BindingFlags.Instance);
        // The 1000 health keeps every band from reaching zero health.
        me.health = 1000;
        enemy.AddPower(100 - enemy.Power);
        // Keys are my power against the enemy's fixed 100, and values give the allowed damage
        // range: 100 gives 0, 140 gives 13 to 16, 50 gives 22 to 27 and 0 gives 90 to 109.
        var bands = new Dictionary<int, int[]> { { 100, new[] { 0, 0 } }, { 140, new[] { 13, 16 } }, { 50, new[] { 22, 27 } }, { 0, new[] { 90, 109 } } };
        foreach (var band in bands)
        {
            me.AddPower(band.Key - me.Power);
            int health = me.Health;
            int ret = (int)hurt.Invoke(me, new object[] { enemy, true });
            Assert.InRange(-ret, band.Value[0], band.Value[1]);
            Assert.Equal(health + ret, me.Health);
        }
    }

    [Fact]
    public void DiffFromListsAddedAndRemovedFlags()
    {
        List<RoleFeel.SpeicialRelationType> added = null, removed = null;
        // "added" gets the flags set in the first argument but not the second (Relative), and
        // "removed" gets those set in the second but not the first (Lover, SupporterOut).
        RoleTools.DiffFrom(RoleFeel.SpeicialRelationType.Master | RoleFeel.SpeicialRelationType.Relative,
            RoleFeel.SpeicialRelationType.Master | RoleFeel.SpeicialRelationType.Lover | RoleFeel.SpeicialRelationType.SupporterOut, ref added, ref removed);
        Assert.Equal(new[] { RoleFeel.SpeicialRelationType.Relative }, added);
        Assert.Equal(new[] { RoleFeel.SpeicialRelationType.Lover, RoleFeel.SpeicialRelationType.SupporterOut }, removed);
        // Zero inputs give empty lists, not null.
        RoleTools.DiffFrom(0, 0, ref added, ref removed);
        Assert.Empty(added);
        Assert.Empty(removed);
    }
}
