/*
 * Drives the sound system through TestSoundSystem's number keys and the game's Play button,
 * checking results by counting live AudioSource objects and reading screen text, with Engine.Wait
 * advancing time.
 */
using Framework;
using UnityEngine;
using Xunit;

/// <summary>F6 sound, through TestSoundSystem's keys, and the game's music rotation.</summary>
public class SoundTests
{
    [Fact]
    public void EffectPlaysAndItsObjectIsGoneAfterTheClip()
    {
        Harness.Launch("TestSoundSystem");
        Engine.Key("Alpha1");
        Assert.Contains("(sound) AudioSource(Clone)e: click", Engine.Screen());
        Engine.Wait(0.5f);
        // Half a second later no AudioSource remains, so the effect's object is destroyed after
        // its clip.
        Assert.Empty(Object.FindObjectsOfType<AudioSource>());
    }

    [Fact]
    public void MusicOffStopsTheMusicAndIsKeptAfterARelaunch()
    {
        Harness.Launch("TestSoundSystem");
        Engine.Key("Alpha3");
        Assert.Contains(": test", Engine.Screen());
        App.Sound.MusicEnabled = false;
        Engine.Frame();
        Assert.Empty(Object.FindObjectsOfType<AudioSource>());
        // After the relaunch music stays off, effects stay on, and PlayMusic returns null while
        // music is disabled.
        Harness.Relaunch();
        Assert.False(App.Sound.MusicEnabled);
        Assert.True(App.Sound.EffectEnabled);
        Assert.Null(App.Sound.PlayMusic("2"));
    }

    [Fact]
    public void PauseHoldsAClipPastItsLengthAndResumeLetsItEnd()
    {
        Harness.Launch("TestSoundSystem");
        Engine.Key("Alpha3");
        Engine.Wait(1f);
        Engine.Key("Alpha5");
        Engine.Wait(3f);
        // Three seconds into the pause the source is still alive; after resuming, 1.5 seconds lets
        // it finish.
        Assert.Single(Object.FindObjectsOfType<AudioSource>());
        Engine.Key("Alpha6");
        Assert.Contains(": test", Engine.Screen());
        Engine.Wait(1.5f);
        Assert.Empty(Object.FindObjectsOfType<AudioSource>());
    }

    [Fact]
    public void GameMusicStartsTheNextTrackTwoSecondsAfterOneEnds()
    {
        Harness.Launch();
        App.Data.GuideStep = 2;
        Engine.Click("BtnPlay");
        Assert.Contains("(sound) AudioSource(Clone)m: music", Engine.Screen());
        Engine.Wait(3.1f);
        Assert.DoesNotContain("Clone)m", Engine.Screen());
        Engine.Wait(1.8f);
        // No music source at 4.9 seconds and one again at 5.1 seconds bracket when the next track
        // starts.
        Assert.DoesNotContain("Clone)m", Engine.Screen());
        Engine.Wait(0.2f);
        Assert.Contains("(sound) AudioSource(Clone)m: music", Engine.Screen());
        Assert.Empty(Harness.Errors);
    }
}
