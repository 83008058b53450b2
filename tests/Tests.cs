/*
 * Drives the game through Host as the example's commands do, then checks screens, texts, spinner
 * angle, audio, PlayerPrefs and the captured console output. Fresh builds every test's scene after
 * deleting the persistent folder, turning video delivery off and redirecting the console, and its
 * Tap runs half a second of frames after each tap. Jobs covers screen flow, ads, sharing, store
 * links, sounds and the banner; Rules covers swipe length, direction, speed, expiry, clip order
 * and rank bounds.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using AppodealAds.Unity.Api;
using UnityEngine;
using Xunit;

// The engine stand-in is global state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a fresh scene and fresh PlayerPrefs, with no video to show.</summary>
public abstract class Fresh
{
    protected readonly StringWriter output = new StringWriter();
    protected Host host;

    protected Fresh()
    {
        // Reading persistentDataPath creates the folder first, so this delete always finds it. The
        // PlayerPrefs file goes with it, and the next read of the path recreates an empty folder.
        Directory.Delete(Application.persistentDataPath, true);
        Appodeal.deliversVideo = false;
        // The console is redirected before the Host is built, so even its first frame's prints are
        // captured.
        Console.SetOut(output);
        host = new Host();
    }

    protected GameController game => host.game;

    protected void Tap(string target, string method, string arg = null)
    {
        host.Tap(target, method, arg);
        // These thirty frames are the time after which the assertions expect the tap's fades to
        // have run.
        host.Wait(0.5f);
    }

    protected void Play()
    {
        Tap("menu", "StartGame");
        // Spinner 0 is available from the start, so this click selects it and shows the game
        // screen.
        Tap("select", "Click", "0");
        host.Swipe(true, 100, 0);
    }
}

public class Jobs : Fresh
{
    [Fact]
    public void StartGameShowsSelectAndBackReturns()
    {
        Tap("menu", "StartGame");
        Assert.Equal((0f, false, 1f, true), (host.menu.startGroup.alpha, host.menu.startGroup.blocksRaycasts, host.menu.selectGroup.alpha, host.menu.selectGroup.blocksRaycasts));
        Tap("select", "Back");
        Assert.Equal((1f, true, 0f), (host.menu.startGroup.alpha, host.menu.startGroup.blocksRaycasts, host.menu.selectGroup.alpha));
    }

    [Fact]
    public void ClickUnlockedSelectsAndStartsAndUnknownIdDoesNothing()
    {
        Tap("menu", "StartGame");
        // No spinner has id 9, so the select screen stays shown and spinner 0's sprite remains.
        Tap("select", "Click", "9");
        Assert.Equal((1f, "spinner0"), (host.menu.selectGroup.alpha, host.select.spinnerImage.sprite.name));
        Tap("select", "Click", "1");
        Assert.Equal(("spinner1", 1), (host.select.spinnerImage.sprite.name, PlayerPrefs.GetInt("SpinnerSelected", 0)));
        Assert.Equal(("00:30", "00000", 1f, true), (game.clockText.text, game.counterText.text, game.gameGroup.alpha, game.gameGroup.blocksRaycasts));
    }

    [Fact]
    public void VideoUnlocksLockedSpinnerOnlyWhenShown()
    {
        // Spinner 2 starts locked, and with deliversVideo false the stub reports only
        // failed-to-load.
        Tap("select", "Click", "2");
        Assert.Contains("Video asked for: non_skippable_video, none to show", output.ToString());
        Assert.Equal(("locked2", false, 0f), (host.select.spinners[2].image.sprite.name, PlayerPrefs.HasKey("Spinner2avalible"), game.gameGroup.alpha));
        Appodeal.deliversVideo = true;
        Tap("select", "Click", "2");
        Assert.Equal(("unlocked2", 1, "spinner2"), (host.select.spinners[2].image.sprite.name, PlayerPrefs.GetInt("Spinner2avalible", 0), host.select.spinnerImage.sprite.name));
        Assert.Equal((1f, "00:30"), (game.gameGroup.alpha, game.clockText.text));
    }

    [Fact]
    public void LaunchRestoresUnlockedAndSelectedSpinner()
    {
        Appodeal.deliversVideo = true;
        Tap("select", "Click", "3");
        Tap("select", "Click", "1");
        // A new Host resets the player loop but keeps the PlayerPrefs file, so this acts as a
        // relaunch after unlocking spinner 3 by video and choosing spinner 1.
        host = new Host();
        Assert.Equal("unlocked0 unlocked1 locked2 unlocked3", string.Join(" ", host.select.spinners.Select(s => s.image.sprite.name)));
        Assert.Equal("spinner1", host.select.spinnerImage.sprite.name);
    }

    [Fact]
    public void SwipeSpinsScoresCountsDownAndHelpReturns()
    {
        Play();
        host.Wait(0.5f);
        // Half a second after one top swipe to the right, the spinner reads 270°, that is −90°.
        Assert.Equal((0f, true, 270f), (game.helpImage.color.a, game.audioSource.isPlaying, game.spinner.eulerAngles.z));
        host.Wait(0.6f);
        Assert.Equal(("00:29", "00001"), (game.clockText.text, game.counterText.text));
        // Help is still hidden 6 s after the swipe (0.5 + 0.6 + 4.9 s) and is back by 6.5 s.
        host.Wait(4.9f);
        Assert.Equal(0f, game.helpImage.color.a);
        host.Wait(0.5f);
        Assert.Equal(1f, game.helpImage.color.a);
    }

    [Fact]
    public void HundredTurnsAddFiveSecondsAndShowBonus()
    {
        Play();
        // The loop stops at the frame where the bonus group starts to show, after at most 70
        // swipes spaced 9 frames apart.
        for (var i = 0; i < 70 && game.timeBonusGroup.alpha == 0; i++)
        {
            host.Swipe(true, 100, 0);
            host.Wait(0.15f);
        }
        Assert.Equal(("00:25", "00101"), (game.clockText.text, game.counterText.text));
        host.Wait(1);
        Assert.Equal(1f, game.timeBonusGroup.alpha);
        host.Wait(1.5f);
        Assert.Equal(0f, game.timeBonusGroup.alpha);
    }

    [Fact]
    public void TimeOutPausesAndSecondChanceResumesOnNextSwipe()
    {
        Play();
        // 30.5 s passes the 30 s clock, so the popup takes taps and the spin sound is no longer
        // playing.
        host.Wait(30.5f);
        Assert.Equal(("00:00", 1f, true, false), (game.clockText.text, game.popupGroup.alpha, game.popupGroup.blocksRaycasts, game.audioSource.isPlaying));
        Tap("game", "ShowAdvertising");
        Assert.Contains("Video asked for: skippable_video", output.ToString());
        // No video was delivered, yet the assertions expect the popup closed and 10 s on the
        // clock.
        host.Wait(1);
        Assert.Equal(("00:10", 0f, false), (game.clockText.text, game.popupGroup.alpha, game.popupGroup.blocksRaycasts));
        host.Swipe(false, 100, 0);
        host.Wait(1);
        Assert.Equal(("00:09", true), (game.clockText.text, game.audioSource.isPlaying));
    }

    [Fact]
    public void ExitShowsEndScreenWithRank()
    {
        Play();
        Tap("game", "Exit");
        Assert.Equal(("TOP 50000", 0f, 1f, true), (game.placeText.text, game.gameGroup.alpha, game.endGroup.alpha, game.endGroup.blocksRaycasts));
    }

    [Fact]
    public void RestartAsksVideoAndResetsGame()
    {
        Play();
        host.Wait(2);
        Tap("game", "Exit");
        Tap("menu", "Restart");
        Assert.Contains("Video asked for: skippable_video", output.ToString());
        Assert.Equal((0f, 1f, true, "00:30", "00000"), (game.endGroup.alpha, game.gameGroup.alpha, game.gameGroup.blocksRaycasts, game.clockText.text, game.counterText.text));
    }

    [Fact]
    public void SelectSpinnerFromEndAndBackReturnsToEnd()
    {
        Play();
        Tap("game", "Exit");
        Tap("menu", "SelectSpinner");
        Assert.Equal((0f, 1f, true), (game.endGroup.alpha, host.menu.selectGroup.alpha, host.menu.selectGroup.blocksRaycasts));
        Tap("select", "Back");
        Assert.Equal((1f, true, 0f), (game.endGroup.alpha, game.endGroup.blocksRaycasts, host.menu.startGroup.alpha));
    }

    [Fact]
    public void ShareCarriesIconOnlyWhenItExists()
    {
        host.menu.Share();
        // The expected text carries the stub's values: the content uri joins the provider
        // authority with the icon's file name, and flags 1 is the stub's
        // FLAG_GRANT_READ_URI_PERMISSION.
        Assert.Contains("Share sheet opens: android.intent.action.SEND, image/*\n  android.intent.extra.SUBJECT: Subjectttt\n  android.intent.extra.TITLE: Share game to friends\n"
            + "  android.intent.extra.TEXT: Try fight me in best fidget spinner game! https://play.google.com/store/apps/details?id=com.valreren.fidgetspinnergame\n"
            + "  android.intent.extra.STREAM: content://com.valreren.fidgetspinnergame.fileprovider/share/icon.png\n  flags: 1", output.ToString());
        // Without the file, the stub's java.io.File exists check gives false, and the assertions
        // below expect no STREAM extra.
        File.Delete(Application.persistentDataPath + "/icon.png");
        output.GetStringBuilder().Clear();
        host.menu.Share();
        Assert.Contains("extra.TEXT", output.ToString());
        Assert.DoesNotContain("STREAM", output.ToString());
    }

    [Fact]
    public void RateOpensStorePage()
    {
        host.menu.Rate();
        Assert.Contains("Opens https://play.google.com/store/apps/details?id=com.valreren.fidgetspinnergame", output.ToString());
    }

    [Fact]
    public void GoToURLOpensIt()
    {
        host.Tap("menu", "GoToURL", "https://example.com/a");
        Assert.Contains("Opens https://example.com/a", output.ToString());
    }

    [Fact]
    public void ClickSoundStartsAgain()
    {
        host.menu.ClickSound();
        // After 0.1 s the 0.2 s click is still playing, so time 0 shows that the second call
        // started it over.
        host.Wait(0.1f);
        host.menu.ClickSound();
        Assert.Equal((true, 0f), (host.menu.audioSource.isPlaying, host.menu.audioSource.time));
    }

    [Fact]
    public void MenuSpinnerTurnsFastForTwoSecondsAfterSpin()
    {
        var rect = host.menuSpinner.GetComponent<RectTransform>();
        host.Wait(1);
        // The expected angle is 61 frames at 1.5° each, 90°/s at 1/60 s a frame: the constructor's
        // frame plus 60.
        Assert.Equal(91.5f, rect.eulerAngles.z, 2);
        host.Tap("menuSpinner", "Spin", null);
        host.Wait(1.9f);
        // 600°/s for 1.9 s adds 1140°, taken modulo 360 as the stub's Rotate keeps z.
        Assert.Equal((91.5f + 1140) % 360, rect.eulerAngles.z, 2);
        host.Wait(0.5f);
        var slow = rect.eulerAngles.z;
        host.Wait(1);
        Assert.Equal((slow + 90) % 360, rect.eulerAngles.z, 2);
    }

    [Fact]
    public void BannerShowsAfterFiveSecondsThenEveryFifty()
    {
        host.Wait(4.9f);
        Assert.DoesNotContain("Bottom banner shows", output.ToString());
        host.Wait(0.2f);
        Assert.Contains("Bottom banner shows: banner_bottom", output.ToString());
        host.Wait(50.2f);
        // Split gives one piece more than the number of matches, so 3 means two banners in about
        // 55.3 s: one between 4.9 s and 5.1 s and one more by the end.
        Assert.Equal(3, output.ToString().Split("Bottom banner shows").Length);
    }
}

public class Rules : Fresh
{
    /// <summary>
    /// No frames run between the swipes, so all of them land at the same instant.
    /// </summary>
    private void Swipes(int count, bool top, float dx)
    {
        for (var i = 0; i < count; i++)
        {
            host.Swipe(top, dx, 0);
        }
    }

    [Fact]
    public void SwipesUnderTwentyPixelsAreIgnored()
    {
        Tap("select", "Click", "0");
        // The drag vector (12, 15) has length √(144 + 225) ≈ 19.2, under 20, so clock, help and
        // sound stay as they were.
        host.Swipe(true, 12, 15);
        host.Wait(1);
        Assert.Equal(("00:30", 1f, false), (game.clockText.text, game.helpImage.color.a, game.audioSource.isPlaying));
    }

    /// <summary>
    /// A bottom-half drag to the left turns the same way as a top-half drag to the right (270°),
    /// and flipping either the half or the sign reverses it (90°).
    /// </summary>
    [Theory]
    [InlineData(false, -100, 270f)]
    [InlineData(true, -100, 90f)]
    [InlineData(false, 100, 90f)]
    public void DirectionComesFromHalfAndDx(bool top, float dx, float angle)
    {
        Tap("select", "Click", "0");
        host.Swipe(top, dx, 0);
        host.Wait(0.5f);
        Assert.Equal(angle, game.spinner.eulerAngles.z, 2);
    }

    /// <summary>
    /// Five and six swipes give the same score, so at most five live swipes count.
    /// </summary>
    [Theory]
    [InlineData(5, "00006")]
    [InlineData(6, "00006")]
    public void SpeedComesFromLiveSwipesUpToFive(int count, string score)
    {
        Tap("select", "Click", "0");
        Swipes(count, true, 100);
        host.Wait(0.55f);
        Assert.Equal(score, game.counterText.text);
    }

    [Fact]
    public void ReversalDropsTwoSwipesAndTakesNewDirection()
    {
        Tap("select", "Click", "0");
        Swipes(5, true, 100);
        host.Swipe(true, -100, 0);
        host.Wait(0.55f);
        // Five rightward swipes followed by one leftward swipe end at 3 turns and 72°.
        Assert.Equal(("00003", 72f), (game.counterText.text, (float)Math.Round(game.spinner.eulerAngles.z)));
    }

    [Fact]
    public void SwipesExpireAfterOneSecond()
    {
        Tap("select", "Click", "0");
        host.Swipe(true, 100, 0);
        host.Wait(3);
        // Three seconds after a single swipe there is still only one turn, at 180°.
        Assert.Equal(("00001", 180f), (game.counterText.text, game.spinner.eulerAngles.z));
    }

    [Fact]
    public void SpinClipNeverRepeatsTwiceInARow()
    {
        Play();
        // These hold the previous frame's clip, time and playing state, plus the number of plays
        // seen.
        var (last, time, playing, plays) = ((AudioClip)null, 0f, false, 0);
        for (var i = 0; i < 1700; i++)
        {
            host.Wait(Host.Step);
            var source = game.audioSource;
            // A play begins when playing starts after not playing, or when time falls back as a
            // new clip starts.
            if (source.isPlaying && (source.time < time || !playing))
            {
                Assert.NotSame(last, source.clip);
                (last, plays) = (source.clip, plays + 1);
            }
            (time, playing) = (source.time, source.isPlaying);
        }
        // This checks that enough plays happened in 1700 frames, about 28 s, for the no-repeat
        // check to mean something.
        Assert.True(plays > 8);
    }

    /// <summary>
    /// 475.01 ranks TOP 5 but 475 only TOP 50, so a bound must be exceeded, not just reached.
    /// </summary>
    [Theory]
    [InlineData(475.01f, "TOP 5")]
    [InlineData(475f, "TOP 50")]
    [InlineData(400f, "TOP 500")]
    [InlineData(250f, "TOP 50000")]
    public void RankBoundsAreExclusive(float turns, string rank)
    {
        // This writes the private float counter directly, so the rank depends on this value alone.
        typeof(GameController).GetField("counter", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(game, turns);
        game.Exit();
        Assert.Equal(rank, game.placeText.text);
    }
}
