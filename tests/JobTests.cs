// The game's jobs, each run through the start program's host as a player would.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every test shares static state (Host, Engine.objects, Console, PlayerPrefs, Time.timeScale, the
/// current directory), which is why the assembly turns off parallel test runs.
/// </summary>
public class JobTests : IDisposable
{
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;

    public JobTests()
    {
        // Each test gets a fresh temp folder as its working directory, so relative paths such as
        // videokaappaus start empty.
        Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory("pako").FullName);
        // Output is captured before Host.Start so startup messages are checked too; several tests
        // count lines of this text.
        Console.SetOut(output);
        Console.SetError(output);
        Host.Start();
    }

    public void Dispose()
    {
        // The console is restored before the assert, so a failing check does not leave later
        // output going to this writer.
        Console.SetOut(console);
        Console.SetError(console);
        Assert.DoesNotContain("Exception", output.ToString());
    }

    static void Run(params string[] lines)
    {
        foreach (string line in lines) Host.Run(line);
    }

    static GameObject Find(string name) => Engine.objects.Find(go => go.name == name && go.activeInHierarchy);
    static Text Text(string name) => Find(name)?.GetComponent<Text>();
    static int Active(string prefix) => Engine.objects.Count(go => go.activeInHierarchy && go.name.StartsWith(prefix));
    static Transform Player => GameObject.FindWithTag("Player").transform;
    /// <summary>
    /// This counts matching lines, not matches; a line holding the part twice counts once.
    /// </summary>
    static int Count(string text, string part) => text.Split('\n').Count(line => line.Contains(part));

    // a run with no cops coming
    static void StartWithoutChase()
    {
        // The spawner must go before Space starts the run, or cops are already on their way.
        UnityEngine.Object.Destroy(Find("Spawner").GetComponent<SpawnerCS>());
        Run("press Space");
    }

    static GameObject PlaceCop(int index, Vector3 position)
    {
        // This lookup also takes inactive objects, so a cop that has not been spawned can be
        // placed; it throws if no ENEMY_ object has that index.
        GameObject cop = Engine.objects.Find(go => go.name == "ENEMY_" + index);
        cop.transform.position = position;
        cop.SetActive(true);
        return cop;
    }

    [Fact]
    public void FirstStartShowsTheMenuAndAnEndedRunRestartsIntoPlay()
    {
        Assert.Equal(0, Time.timeScale);
        Assert.NotNull(Find("MainMenu"));
        Run("press Space", "wait 2");
        Assert.Null(Find("MainMenu"));
        Assert.Equal("00:02.00", Text("Timer").text);
        Assert.True(Active("ENEMY_") > 0);
        Assert.NotNull(Find("SteerHint"));
        Run("click GameManager.GameOver", "wait 2.1", "press Space", "wait 0.1");
        Assert.Equal(1, Time.timeScale);
        Assert.Null(Find("MainMenu"));
        Assert.Null(Find("SteerHint"));
        // The finished run set FirstBootDone, so starting again goes straight into play instead of
        // the paused menu.
        Host.Start();
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void KeysAndTouchesSteerTiltAndHandbrake()
    {
        StartWithoutChase();
        Run("hold D 0.4");
        CarCtrl car = Player.GetComponent<CarCtrl>();
        Vector3 right = Player.forward;
        Assert.True(right.x > 0.15f);
        Assert.True(car.skid);
        Assert.True(car.carBody.localEulerAngles.z > 1);
        Run("touch 100 0.6");
        Assert.True(Player.forward.x < right.x);
        Run("wait 1");
        float speed = Player.GetComponent<Rigidbody>().velocity.magnitude;
        Run("touch 100 900 1.5");
        Assert.True(Player.GetComponent<Rigidbody>().velocity.magnitude < speed * 0.9f);
    }

    [Fact]
    public void CopsComeOnACircleAndSpeedUpTowardsThePlayer()
    {
        Run("press Space", "wait 0.75");
        GameObject cop = Engine.objects.Find(go => go.name.StartsWith("ENEMY_") && go.activeInHierarchy);
        float distance = (cop.transform.position - Player.position).magnitude;
        // Cops appear about 90 units out, and the range allows ±5.
        Assert.InRange(distance, 85, 95);
        Vector3 blue = cop.GetComponent<CopLights>().blue.transform.localScale;
        Run("wait 0.75");
        Assert.Equal(2, Active("ENEMY_"));
        Assert.True(Vector3.Angle(cop.GetComponent<Rigidbody>().velocity, Player.position - cop.transform.position) < 30);
        Assert.True(cop.GetComponent<CopAI>().speed > 11.4f);
        Assert.Equal(cop.GetComponent<CopAI>().skid, cop.GetComponent<CopAI>().brakeLights[0].enabled);
        Assert.NotEqual(blue, cop.GetComponent<CopLights>().blue.transform.localScale);
        // A cop that falls below the ground is switched off.
        cop.transform.position = new Vector3(0, -3, 0);
        Run("wait 0.1");
        Assert.False(cop.activeSelf);
    }

    [Fact]
    public void ACopThatReachesTheCarEndsTheRun()
    {
        Run("press Space");
        // The loop runs for at most 60 seconds and stops once the run ends, so the busted time
        // below is the time of the catch.
        for (int i = 0; i < 60 && !GameManager.Instance.gameOver; i++) Run("wait 1");
        Assert.True(GameManager.Instance.gameOver);
        string time = GameManager.Instance.bustedTime.text;
        // The first ended run is always the best time, so the busted time and the stored record
        // match.
        Assert.Equal(time, GameManager.Instance.FormattedTime(PlayerPrefs.GetFloat("BestTime")));
        Run("wait 2.1");
        Assert.NotNull(Find("BustedTitle"));
        Assert.Equal("RANK 1", Text("Rank").text);
        Run("press Space", "wait 0.1");
        Assert.False(GameManager.Instance.gameOver);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal("RECORD\n" + time, Text("Record").text);
    }

    [Fact]
    public void CopsThatCrashExplodeAndACloseCopBoostsTheCar()
    {
        StartWithoutChase();
        Run("wait 0.1");
        // The two cops are one unit apart, so they crash into each other; 12 pieces from two
        // wrecks gives 6 each.
        PlaceCop(0, Player.position + new Vector3(20, 0, 0));
        PlaceCop(1, Player.position + new Vector3(21, 0, 0));
        Run("wait 0.05");
        Assert.Equal(2, Count(output.ToString(), "sfxExplosion"));
        GameObject[] debris = Engine.objects.Where(go => go.name == "Debris").ToArray();
        Assert.Equal(12, debris.Length);
        Run("wait 1");
        Assert.Contains(debris, piece => piece.transform.position.y > 0.5f);
        // A cop passing 3.5 units from the car turns the timer red.
        PlaceCop(2, Player.position + new Vector3(3.5f, 0, 0));
        Run("wait 0.05");
        Assert.Equal(Color.red, Text("Timer").color);
        Run("wait 12");
        // A destroyed Unity object compares equal to null through its overloaded ==, so the test
        // checks with == rather than Assert.Null.
        Assert.All(debris, piece => Assert.True(piece == null));
    }

    [Fact]
    public void MoreThanTenCrashesBringASwatVan()
    {
        Run("press Space");
        // Ten crashes bring no van and the eleventh does, so the limit is more than ten.
        for (int i = 0; i < 10; i++) Run("click GameManager.CarCrash");
        Run("wait 1");
        Assert.Equal(0, Active("SWAT_"));
        Run("click GameManager.CarCrash", "wait 1");
        Assert.Equal(1, Active("SWAT_"));
    }

    [Fact]
    public void TheHudFollowsTheRecordAndTheOrientation()
    {
        StartWithoutChase();
        // At 9.9 s the timer is still white and at 10.1 s it is yellow. With no earlier run, the
        // record reads zero.
        Run("wait 9.9");
        Assert.Equal("RECORD\n00:00.00", Text("Record").text);
        Assert.Equal(Color.white, Text("Timer").color);
        Run("wait 0.2");
        Assert.Equal(Color.yellow, Text("Timer").color);
        Assert.Equal(16, Text("Timer").fontSize);
        // In portrait 1080×1920 the size is 22 × 1920 / 1080 ≈ 39.11; in landscape it is 22, and
        // Busted scales to 1920 / 1080 ≈ 1.778.
        Assert.Equal(22 * 1920 / 1080f, GameManager.Instance.mainCam.orthographicSize, 2);
        Run("orient LandscapeLeft", "wait 0.1");
        Assert.Equal(28, Text("Record").fontSize);
        Assert.Equal(22, GameManager.Instance.mainCam.orthographicSize);
        Assert.Equal(1.778f, Engine.objects.Find(go => go.name == "Busted").transform.localScale.x, 3);
    }

    [Fact]
    public void PauseStopsTimeAndMusic()
    {
        Run("press Space", "click GameManager.PauseToggle");
        Assert.Equal(0, Time.timeScale);
        Assert.NotNull(Find("PauseMenu"));
        Assert.False(SoundManager.Instance.musicSource.isPlaying);
        Run("click GameManager.PauseToggle");
        Assert.Equal(1, Time.timeScale);
        Assert.True(SoundManager.Instance.musicSource.isPlaying);
        // Losing focus pauses the game as PauseToggle does.
        Run("focus false");
        Assert.True(GameManager.Instance.isPaused());
        Assert.False(SoundManager.Instance.musicSource.isPlaying);
    }

    [Fact]
    public void MenusOpenFromTheTitleAndKeysRestartOrGoBack()
    {
        Run("click GameManager.OptionsToggle");
        Assert.NotNull(Find("OptionsMenu"));
        Assert.Null(Find("MainMenu"));
        Run("click GameManager.OptionsToggle", "click GameManager.ShopToggle");
        Assert.NotNull(Find("ShopMenu"));
        GameManager first = GameManager.Instance;
        Run("press Escape");
        // Escape from a menu reloads the scene, so a new GameManager replaces the old one.
        Assert.NotSame(first, GameManager.Instance);
        Assert.NotNull(Find("MainMenu"));
        // During the busted screen Escape leaves the menu closed; Q returns to it with time
        // stopped.
        Run("press Space", "click GameManager.GameOver", "press Escape");
        Assert.Null(Find("MainMenu"));
        Run("press Q");
        Assert.NotNull(Find("MainMenu"));
        Assert.Equal(0, Time.timeScale);
    }

    [Fact]
    public void TracksChangeAndVolumeTogglesAreSaved()
    {
        Run("press Space");
        AudioSource music = SoundManager.Instance.musicSource;
        AudioClip[] tracks = SoundManager.Instance.musicTrack;
        int track = Array.IndexOf(tracks, music.clip);
        Run("click SoundManager.NextTrack");
        // The modulo expects three tracks, so the last track wraps to the first.
        Assert.Same(tracks[(track + 1) % 3], music.clip);
        Run("click SoundManager.PreviousTrack", "click GameManager.GameOver", "press Q", "press Space");
        Assert.Same(tracks[(track + 1) % 3], music.clip);
        Run("press Q", "click GameManager.OptionsToggle", "click GameManager.SFXVol", "click GameManager.MusicVol");
        Assert.Equal(0, PlayerPrefs.GetInt("SfxVolStep"));
        Assert.Equal(0, AudioListener.volume);
        Assert.Equal(0, music.volume);
        Assert.Equal(0.2f, Find("SfxButton").GetComponent<Image>().color.a, 3);
        Run("click GameManager.SFXVol");
        Assert.Equal(1, PlayerPrefs.GetInt("SfxVolStep"));
        Assert.Equal(1, Find("SfxButton").GetComponent<Image>().color.a);
    }

    [Fact]
    public void TheCityFillsRoundTheCarAndFreesTilesLeftBehind()
    {
        GameObject first = Find("Tile");
        Assert.Equal(9, Engine.objects.Count(go => go.activeInHierarchy && go.GetComponent<StagePopulate>()));
        StartWithoutChase();
        Run("wait 25");
        Assert.False(first.activeSelf);
        Assert.InRange(Player.position.y, -0.1f, 0.1f);
        foreach (StagePopulate tile in Engine.objects.Where(go => go.activeInHierarchy).Select(go => go.GetComponent<StagePopulate>()).Where(t => t))
        {
            Assert.True((tile.transform.position - Player.position).magnitude <= 400);
            Assert.True(tile.allChildren[1].activeSelf);
        }
    }

    [Fact]
    public void SkidMarksAreLaidAndFreedAgain()
    {
        StartWithoutChase();
        Run("wait 1", "hold D 1");
        Assert.True(Active("skidmark_") > 20);
        Mesh laid = Engine.objects.Find(go => go.name == "skidmark_0").GetComponent<MeshFilter>().mesh;
        Run("wait 2.5");
        Assert.Equal(0, Active("skidmark_"));
        Run("hold D 1");
        // After the new marks are laid, the earlier mesh is destroyed, and Unity's bool conversion
        // for a destroyed object is false.
        Assert.False(laid);
    }

    [Fact]
    public void TheCameraFollowsThePlayer()
    {
        StartWithoutChase();
        Run("wait 3");
        Transform rig = Find("CameraRig").transform;
        Assert.True(rig.position.z > 40);
        Assert.True((rig.position - Player.position).magnitude < 10);
    }

    [Fact]
    public void RemoveAdsIsRefusedUnpaidAndRemovesAdsOnceApproved()
    {
        Run("click Purchaser.BuyNonConsumable", "click Purchaser.RestorePurchases");
        Assert.Contains("OnPurchaseFailed", output.ToString());
        Assert.Contains("RestorePurchases FAIL. Not supported on this platform. Current = Android", output.ToString());
        Assert.False(MainosManager.Instance.isAlreadyPurchased());
        Run("activate DebugShop", "wait 0.1");
        Assert.Contains("button \"Remove ads\"", GUI.drawn);
        // The flag is static, so it is cleared in finally to keep later tests from getting
        // approved purchases.
        UnityPurchasing.approvedByTest = true;
        try
        {
            Run("gui Remove ads", "wait 0.1");
        }
        finally
        {
            UnityPurchasing.approvedByTest = false;
        }
        Assert.True(MainosManager.Instance.isAlreadyPurchased());
        Assert.Null(Find("RemoveAdsButton"));
        Assert.True(Engine.objects.Find(go => go.name == "AdsRemoved").activeSelf);
    }

    [Fact]
    public void AdsComeByTurnsAndStopOnceRemoveAdsIsBought()
    {
        Run("press Escape", "press Escape", "click GameManager.GameOver");
        Assert.Equal(2, Count(output.ToString(), "RewardedVideo loaded"));
        Assert.Equal(1, Count(output.ToString(), "Interstitial loaded"));
        Assert.Equal(1, Count(output.ToString(), "banner up"));
        Assert.DoesNotContain("showing", output.ToString());
        Run("press Escape");
        Assert.Equal(1, Count(output.ToString(), "banner down"));
        Assert.Equal(1, Count(output.ToString(), "showing RewardedVideo"));
        MainosManager.Instance.MakePurchase();
        // Only the output after the purchase is checked for ad traffic.
        int lines = output.ToString().Split('\n').Length;
        Run("click GameManager.GameOver", "press Escape", "press Escape", "press Escape");
        Assert.DoesNotContain("Ad network", string.Join("\n", output.ToString().Split('\n').Skip(lines)));
    }

    [Fact]
    public void PlayGamesGetsScoresAndAchievementsWhileSignedIn()
    {
        StartWithoutChase();
        Run("wait 30.1", "click GameManager.GameOver", "wait 1.3", "click GameManager.ShowLeaderboards");
        Assert.Contains("ReportAchievementProgress ACHIEVEMENT_30_SECONDS_ID True", output.ToString());
        // The score goes in milliseconds, truncated: a best of 30.1 s is sent as 30100.
        Assert.Contains("ReportScore LEADERBOARD_BEST_TIME_ID " + (int)(PlayerPrefs.GetFloat("BestTime") * 1000) + " True", output.ToString());
        Assert.Contains("1. local-player", output.ToString());
        Assert.Equal("RANK 1", PlayerPrefs.GetString("pakoforever_best_time_rank"));
        Run("click GameManager.SignOut", "press Escape", "click GameManager.GameOver", "wait 1.3");
        // While signed out no score is sent and the stored rank becomes "RANK ?".
        Assert.Equal(1, Count(output.ToString(), "ReportScore"));
        Assert.Equal("RANK ?", PlayerPrefs.GetString("pakoforever_best_time_rank"));
        Run("click GameManager.SignIn", "press Escape", "click GameManager.GameOver");
        Assert.Equal(2, Count(output.ToString(), "ReportScore"));
    }

    [Fact]
    public void TheSettingsSceneResetsTheFirstBoot()
    {
        Run("press Space", "click GameManager.GameOver");
        Assert.Equal(1, PlayerPrefs.GetInt("FirstBootDone"));
        Run("scene settings", "wait 0.1");
        Assert.False(PlayerPrefs.HasKey("FirstBootDone"));
        Assert.NotNull(Find("MainMenu"));
        Assert.Null(Find("BustedTitle"));
        Assert.Equal(0, Time.timeScale);
        Run("press Space", "wait 1");
        Assert.Equal("00:01.00", Text("Timer").text);
    }

    [Fact]
    public void DeveloperToolsShowFpsCaptureFramesAndOpenUrls()
    {
        Run("activate FPSDisplay", "activate VideoCaptureCS", "wait 0.1", "click GameManager.OpenURL https://example.org/pako");
        Assert.Contains(GUI.drawn, drawn => drawn.EndsWith("fps)\""));
        Assert.True(Directory.GetFiles("videokaappaus", "*.png").Length >= 3);
        Assert.Contains("OpenURL: https://example.org/pako", output.ToString());
        Host.Start();
        Run("activate VideoCaptureCS", "wait 0.1");
        // A second capture writes to a new numbered folder instead of the one that already exists.
        Assert.True(Directory.Exists("videokaappaus1"));
    }

    [Fact]
    public void PropsBlinkAndAHitPropIsRemoved()
    {
        StagePopulate tile = Find("Tile").GetComponent<StagePopulate>();
        tile.allChildren[3].SetActive(true);
        Renderer light = Engine.objects.Find(go => go.GetComponent<Blinky>() && go.transform.parent == tile.allChildren[3].transform).GetComponent<Renderer>();
        StartWithoutChase();
        bool[] seen = new bool[2];
        for (int i = 0; i < 30; i++)
        {
            Run("wait 0");
            // Both the lit and unlit states must turn up over 30 samples.
            seen[light.enabled ? 1 : 0] = true;
        }
        Assert.True(seen[0] && seen[1]);
        Run("wait 1.5");
        Assert.False(tile.allChildren[0].GetComponent<BoxCollider>().enabled);
        Run("wait 1.2");
        Assert.False(tile.allChildren[0].activeSelf);
    }

    [Fact]
    public void TimeIsShownAsMinutesSecondsAndHundredths()
    {
        Assert.Equal("00:00.00", GameManager.Instance.FormattedTime(0));
        Assert.Equal("00:09.05", GameManager.Instance.FormattedTime(9.05f));
        // 125.456 s is 2 minutes and 5.456 s, and it shows as .46, so hundredths are rounded, not
        // cut off.
        Assert.Equal("02:05.46", GameManager.Instance.FormattedTime(125.456f));
    }
}
