/*
 * Drives the full game through the launched program, clicking buttons by path and reading the
 * screen text, with Play as the shared helper. Each test starts from Harness.Launch, or from
 * Play.Start, which also skips the first-run guide. Rounds and events advance the shared
 * GameBase.active game. Log dialogs that a round opens must be closed with Play.Close before later
 * clicks reach the page below.
 */
using System.Linq;
using System.Reflection;
using Framework;
using Framework.AlsaTia;
using Framework.AlsaTia.Small;
using UnityEngine;
using Xunit;

/// <summary>Starts a game from the play button and drives it as the player and the rounds do.</summary>
public static class Play
{
    /// <summary>
    /// The cast throws if the active game is not a GameSmall, and gives null if no game is active.
    /// </summary>
    public static GameSmall Game
    {
        get { return (GameSmall)GameBase.active; }
    }

    /// <summary>A fresh launch with the first-run guide done, then the play button.</summary>
    public static GameSmall Start()
    {
        Harness.Launch();
        // Step 2 marks the guide as done, so BtnPlay goes straight to a game instead of the
        // profile dialog and guide.
        App.Data.GuideStep = 2;
        Engine.Click("BtnPlay");
        Engine.Wait(0.5f);
        // Starting a game can open log dialogs, and they would block the clicks that follow.
        Close();
        return Game;
    }

    /// <summary>Presses OK on every open log dialog.</summary>
    public static void Close()
    {
        // The cap of 20 stops the loop even if a dialog keeps reopening.
        for (int i = 0; i < 20 && Engine.Find("bg/BtnNeutral") != null; i++)
        {
            Engine.Click("bg/BtnNeutral");
        }
    }

    /// <summary>A round at a place, as the travel page will start it.</summary>
    public static void Round(string place)
    {
        Game.NextRound(place);
        Engine.Wait(0.3f);
    }

    /// <summary>Runs one event of the event table as a round or a choice does.</summary>
    public static void Event(string id)
    {
        // DoEvent is a non-public instance method, reached by reflection on the active event
        // system. If it were renamed, GetMethod would return null and Invoke would throw
        // NullReferenceException.
        typeof(GameEventSystem).GetMethod("DoEvent", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(GameEventSystem.active, new object[] { id });
        Engine.Wait(0.3f);
    }
}

/// <summary>The game's jobs, each through the launched program.</summary>
public class GameTests
{
    [Fact]
    public void LevelSelectStartsAGameInLevelModeAndHomeReturnsToIt()
    {
        Harness.Launch();
        App.Data.GuideStep = 2;
        Engine.Click("BtnLevel");
        // With the guide done and no score set, the screen lists the second level button as
        // locked.
        Assert.Contains("[levels/Level1] 2 (off)", Engine.Screen());
        Engine.Click("Level0");
        Assert.True(App.UI.IsShowing("UIGame"));
        Assert.Equal("1", Play.Game.Id);
        Assert.Equal("0", Play.Game.Mode);
        Play.Close();
        Engine.Click("BtnPause");
        Engine.Click("BtnHome");
        Assert.True(App.UI.IsShowing("UILevel"));
        Assert.False(App.UI.IsShowing("UIStart"));
        // After a score of 2 is recorded, the third level button starts the game with id 3.
        GameBase.SetScore(2);
        Engine.Click("UILevel/BtnBack");
        Engine.Click("BtnLevel");
        Engine.Click("Level2");
        Assert.Equal("3", Play.Game.Id);
    }

    [Fact]
    public void FirstRunAsksForTheProfileThenShowsTheGuide()
    {
        Harness.Launch();
        Engine.Click("BtnPlay");
        Engine.Wait(1.5f);
        Engine.Type("UIDialogUserEdit/name", "Li Bai");
        Engine.Pick("UIDialogUserEdit/sex", 1);
        Engine.Click("UIDialogUserEdit/BtnNeutral");
        Assert.Equal("Li Bai", App.Data.UserName);
        Assert.Equal(1, App.Data.UserSex);
        Assert.True(App.Data.UserIcon.AsInt() > 100);
        Assert.True(App.UI.IsShowing("UIGuide"));
        Engine.Click("UIGuide/BtnHide");
        Assert.Equal(2, App.Data.GuideStep);
        Assert.Empty(Harness.Errors);
    }

    [Fact]
    public void PlayStartsANewPlayerAtRoundZeroWithTheFirstDuelListed()
    {
        var g = Play.Start();
        // The player the game creates has tid -2, the same id used to look up its relations below.
        Assert.Equal("-2", g.player.tid);
        Assert.Equal(0, g.round);
        Engine.Click("tabs/2");
        // A new player has exactly one duel scheduled, due at round 3.
        var duel = g.player.GetAppointsExcept().Single();
        Assert.Equal(3, duel.round);
        Assert.Contains("fight/content/0/name: " + duel.role.Name, Engine.Screen());
        Assert.Contains("fight/power: Power " + g.player.Power, Engine.Screen());
        Assert.Empty(Harness.Errors);
    }

    [Fact]
    public void EachEventTypeChangesThePlayer()
    {
        var g = Play.Start();
        var p = g.player;
        // Each event below is checked against a range, not an exact value, because its amount is
        // random.
        int money = p.Money, health = p.Health;
        Play.Event("101");
        Assert.InRange(p.Money - money, 5, 20);
        Play.Event("105");
        Assert.InRange(health - p.Health, 3, 10);
        Play.Event("108");
        Assert.Contains(p.appoints, a => (a.tid == "102" || a.tid == "109") && a.round == g.round + 5);
        int items = p.GetThingCount("3002"), power = p.Power;
        Play.Event("11");
        // Event 11 gives either one more item 3002 or more power, so the check passes on either
        // outcome.
        Assert.True(p.GetThingCount("3002") == items + 1 || p.Power > power);
        Play.Event("116");
        Assert.Equal(1, GameEventSystem.active.GetVar("festival"));
        for (int i = 0; i < 10; i++)
        {
            // Choosing 3 of 3 indices with equal weights must return each index exactly once. The
            // ten runs repeat this over random draws.
            Assert.Equal(new[] { 0, 1, 2 }, Common.RandomIndex(3, 3, new[] { 1, 1, 1 }).OrderBy(x => x));
        }
    }

    [Fact]
    public void DuelWonFromTheFightPageMovesOnAndALostOneEndsTheGame()
    {
        var g = Play.Start();
        Engine.Click("tabs/2");
        Engine.Click("fight/content/0/fight");
        Engine.Click("UIDialogAppoint/bg/BtnPositive");
        Assert.Contains("fight/content/0/done: Fought", Engine.Screen());
        Play.Close();
        // Three rounds pass the first duel's round, so the only unfought duel left is the next
        // one, due at round 7.
        for (int i = 0; i < 3; i++)
        {
            Play.Round("1");
            Play.Close();
        }
        var next = g.player.GetAppointsExcept().Single(a => !a.Fighted);
        Assert.Equal(7, next.round);
        // Power is set equal to the opponent's. The test expects the player to lose at equal
        // power.
        g.player.AddPower(next.role.Power - g.player.Power);
        // Switching tabs away and back rebuilds the fight list, so it shows the new duel.
        Engine.Click("tabs/0");
        Engine.Click("tabs/2");
        Engine.Click("fight/content/0#1/fight");
        Engine.Click("UIDialogAppoint/bg/BtnPositive");
        Assert.True(App.UI.IsShowing("UIResult"));
        Assert.Contains("Killed in a duel by " + next.role.Name, Engine.Screen());
    }

    [Fact]
    public void ChoiceButtonsEachRunTheirFollowUp()
    {
        Play.Start();
        Play.Event("401");
        Engine.Click("bg/BtnNegative");
        Assert.Contains("You chose: Help him", Engine.Screen());
        Assert.Contains("You tend the stranger's wounds.", Engine.Screen());
        Play.Close();
        Play.Event("401");
        Engine.Click("bg/BtnPositive");
        var s = Engine.Screen();
        Assert.Contains("You chose: Walk on", s);
        Assert.True(s.Contains("Nothing comes of it.") || s.Contains("It was a trap!"));
        // After the follow-up has run, no choice event is left pending.
        Assert.Equal("", GameEventSystem.active.ChoiceEvent);
    }

    [Fact]
    public void RelationEventsAddAndRemoveTheRelationCard()
    {
        var g = Play.Start();
        int power = g.player.Power;
        Play.Event("109");
        var card = g.player.GetThings("6101").Single();
        Assert.Equal("119", card.param1);
        Assert.Equal(RoleFeel.SpeicialRelationType.Master, RelationSystem.active.GetRelation("-2").GetFeel("119").Relation);
        Assert.True(g.player.Power > power);
        Play.Event("110");
        Assert.Empty(g.player.GetThings("6101"));
        Assert.Equal(power, g.player.Power);
    }

    [Fact]
    public void PoisonRunningOutEndsTheGameByHealth()
    {
        var g = Play.Start();
        // Item 6001 is the poison. The test expects five rounds of it to end the game by health
        // and count one poison death in the stats.
        g.player.AddThing("6001", 1);
        for (int i = 0; i < 5; i++)
        {
            Play.Round("1");
            Play.Close();
        }
        Assert.True(g.Over);
        Assert.Contains("Died of ill health.", Engine.Screen());
        Assert.Equal(1, g.GetStat("poison"));
    }

    [Fact]
    public void PauseResumeReplayAndHome()
    {
        var g = Play.Start();
        Engine.Click("BtnPause");
        Assert.True(g.Paused);
        Assert.Equal(0f, Time.timeScale);
        Engine.Click("BtnResume");
        Assert.False(g.Paused);
        // The engine's application pause shows the pause page and writes the run to the rec0 save.
        Engine.Pause(true);
        Assert.True(App.UI.IsShowing("UIPause"));
        Assert.NotEqual("", Framework.Record.Get("rec0", ""));
        Engine.Pause(false);
        Play.Round("1");
        Engine.Click("BtnReplay");
        Assert.Equal(0, g.round);
        Assert.False(g.Paused);
        Play.Close();
        Engine.Click("BtnPause");
        Engine.Click("BtnHome");
        Assert.True(App.UI.IsShowing("UIStart"));
        // Going home from the pause page clears the save, so Play starts a new run.
        Assert.Equal("", Framework.Record.Get("rec0", ""));
    }

    [Fact]
    public void ReachingTheLifespanEndsTheGameWithTheResultAndANewRecord()
    {
        var g = Play.Start();
        App.Data.UserName = "Li Bai";
        // One round then reaches the lifespan. The expected text implies a lifespan of 60 in this
        // run.
        g.player.Age = g.player.life - 1;
        Play.Round("1");
        var s = Engine.Screen();
        Assert.Contains("score: Li Bai, aged 60. Died of old age.", s);
        Assert.Contains("record: New record!", s);
        int score = g.Score;
        Assert.Equal(score, GameBase.GetScore("1"));
        Engine.Click("UIResult/BtnHome");
        Assert.Contains("1: Best power: " + score, Engine.Screen());
    }

    [Fact]
    public void QuitThenRelaunchResumesTheRunAndACorruptSaveIsReplaced()
    {
        var g = Play.Start();
        Play.Round("3");
        Play.Close();
        int age = g.player.Age, money = g.player.Money;
        var duels = g.player.GetAppointsExcept().Select(a => a.round).ToList();
        // Two relaunches in a row check that the save survives more than one load.
        Harness.Relaunch();
        Harness.Relaunch();
        Engine.Click("BtnPlay");
        g = Play.Game;
        // One round was played before quitting, so the resumed run is at round 1 at the same
        // place.
        Assert.Equal(1, g.round);
        Assert.Equal("3", g.PlaceId);
        Assert.Equal(age, g.player.Age);
        Assert.Equal(money, g.player.Money);
        Assert.Equal(duels, g.player.GetAppointsExcept().Select(a => a.round));

        Engine.Quit();
        // A save that is not valid JSON makes Play start a new run at round 0, with bonus money
        // and a notice on screen.
        Framework.Record.Set("rec0", "{broken");
        Harness.Launch(keepSave: true);
        Engine.Click("BtnPlay");
        Assert.Equal(0, Play.Game.round);
        Assert.True(Play.Game.player.Money > Play.Game.errorBonusMoney);
        Assert.Contains("Your save was damaged.", Engine.Screen());
    }

    [Fact]
    public void LanguageChangeUpdatesTheTextsAndIsKept()
    {
        var g = Play.Start();
        Engine.Click("tabs/2");
        // The new language applies to the open page at once, with no missing-string markers.
        Common.AppLanguage = SystemLanguage.ChineseSimplified;
        Assert.Contains("fight/power: 权力 " + g.player.Power, Engine.Screen());
        Assert.DoesNotContain("Missing String", Engine.Screen());
        Harness.Relaunch();
        // The language setting is kept across a relaunch.
        Assert.Equal(SystemLanguage.ChineseSimplified, Common.AppLanguage);
        Assert.Contains("[BtnPlay] 开始游戏", Engine.Screen());
        Common.AppLanguage = SystemLanguage.English;
        Assert.Contains("[BtnPlay] Play", Engine.Screen());
        Common.AppLanguage = SystemLanguage.ChineseSimplified;
        Engine.Click("BtnPlay");
        Play.Round("1");
        Assert.Contains("你来到了故乡村。", Engine.Screen());
    }

    [Fact]
    public void RepeatedLogLinesFoldAndALongLogIsTrimmed()
    {
        Play.Start();
        for (int i = 0; i < 3; i++)
        {
            EventLog.Log("A quiet day.", "News");
        }
        // The log text is only rebuilt on a frame, so the three identical lines are folded into
        // one counted line after this step.
        Engine.Frame();
        Assert.Contains("3*[News]A quiet day.", Engine.Screen());
        for (int i = 0; i < 60; i++)
        {
            EventLog.Log("Line " + i, "News");
        }
        Engine.Frame();
        var text = Engine.Find("log/content/text").GetComponent<UnityEngine.UI.Text>().text;
        // After 60 more lines the log is cut at the start and marked with the magenta ellipsis,
        // while the newest line stays.
        Assert.StartsWith("<color=magenta>...</color>", text);
        Assert.Contains("[News]Line 59", text);
    }
}
