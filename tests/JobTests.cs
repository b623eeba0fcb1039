/*
 * These tests run each job of the game end to end through PlayerTest. Commands such as wait,
 * press, tap, key and show step the player, and each test then searches the returned screen text
 * or the captured log. Restart builds a new player on the same data folder, so tests that call it
 * check what PlayerPrefs and downloaded files keep across launches. Values fixed in one test
 * explain numbers asserted in others, such as the normal tab's maxHealth of 20.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>One test for each job of the game, J1 to J18.</summary>
public class JobTests : PlayerTest
{
    /// <summary>
    /// The splash is still up at 1.4 s and the menu is shown by 1.6 s, so the scene switch falls
    /// between the two.
    /// </summary>
    [Fact]
    public void J01_SplashLoadsTheMenuAfterItsDuration()
    {
        Assert.Contains("scene: Splash", Do("wait 1.4", "show"));
        Assert.Contains("scene: Main Menu", Do("wait 0.2", "show"));
    }

    /// <summary>
    /// No command runs first, so the catalog must already be complete in this order when the
    /// constructor's Restart returns, with the preselected song among the first two.
    /// </summary>
    [Fact]
    public void J02_CatalogKeepsThisAppsSongsAfterTheLocalOnes()
    {
        var songs = SongManager.Init;
        Assert.True(songs.doneGetData);
        Assert.Equal(new[] { "Intro", "Warmup", "Sunrise", "Nightfall", "Thunder" }, songs.songCollection.Select(s => s.Nama));
        Assert.Contains(songs.selectedSong, songs.songCollection.Take(2));
    }

    /// <summary>
    /// Sunrise is third in the catalog, so its saved best and two stars appear on cover 3. Thunder,
    /// cover 5, starts locked, and five songs leave no cover 6.
    /// </summary>
    [Fact]
    public void J03_MenuMakesACoverPerSongFromSavedData()
    {
        PlayerPrefs.SetInt("BestScore_Sunrise", 120);
        PlayerPrefs.SetInt("Stars_+Sunrise", 2);
        var menu = Menu();
        Assert.Contains("cover 1/Title: \"Intro\"", menu);
        Assert.Contains("cover 1/Open: button", menu);
        Assert.Contains("cover 3/Title: \"Sunrise\"\nSongs/cover 3/High Score: \"High Score: 120\"", menu);
        Assert.Equal(2, Count(menu, "cover 3/Star"));
        Assert.Contains("cover 3/Download: button", menu);
        Assert.Contains("cover 5/Locked: button", menu);
        Assert.DoesNotContain("cover 6", menu);
    }

    /// <summary>
    /// Each tab shows three titles, with Intro in both, and writes its values into SongManager.
    /// Normal's maxHealth of 20 and hard's 3 explain the health numbers in later tests.
    /// </summary>
    [Fact]
    public void J04_TabsShowTheirCategoriesAndSetTheDifficulty()
    {
        Menu();
        var hard = Do("press hard", "show");
        Assert.Contains("Hard: hard tab, chosen", hard);
        Assert.Contains("Normal: normal tab, button", hard);
        Assert.Equal("Intro Warmup Nightfall", Titles(hard));
        Assert.Equal(3, SongManager.Init.maxHealth);
        Assert.Equal(0.15f, SongManager.Init.startSpeed);
        var normal = Do("press normal", "show");
        Assert.Contains("Normal: normal tab, chosen", normal);
        Assert.Equal("Intro Sunrise Thunder", Titles(normal));
        Assert.Equal(20, SongManager.Init.maxHealth);
        Assert.Equal(0.8f, SongManager.Init.minSpawnTime);
    }

    /// <summary>
    /// Takes the text between the first pair of quotes on each title line, in screen order: cover
    /// 1/Title: "Intro" gives Intro.
    /// </summary>
    static string Titles(string screen) =>
        string.Join(" ", screen.Split('\n').Where(l => l.Contains("/Title: ")).Select(l => l.Split('"')[1]));

    /// <summary>
    /// Cover 3 swaps Download for Open and Sunrise.mp3 is written to the data folder. After a
    /// restart the file is loaded again, with a clip length of 2.16 s to two decimals.
    /// </summary>
    [Fact]
    public void J05_DownloadSavesTheSongAndALaterVisitLoadsTheFile()
    {
        Menu();
        var menu = Do("press 3 download", "wait 0.1", "show");
        Assert.Contains("cover 3/Open: button", menu);
        Assert.DoesNotContain("cover 3/Download", menu);
        Assert.True(File.Exists(Path.Combine(data, "Sunrise.mp3")));
        Restart();
        menu = Menu();
        Assert.Contains("cover 3/Open: button", menu);
        Assert.DoesNotContain("cover 3/Download", menu);
        Assert.Equal(2.16f, SongManager.Init.songCollection[2]._music.length, 2);
    }

    /// <summary>
    /// The restart proves that the unlock is stored and not just held in memory.
    /// </summary>
    [Fact]
    public void J06_RewardedVideoUnlocksTheSongForGood()
    {
        Menu();
        Do("press 5 unlock", "wait 0.1");
        Assert.Contains("Rewarded video shown: ca-app-pub-1111111111111111/1000000003", log.ToString());
        var menu = Show();
        Assert.Contains("cover 5/Download: button", menu);
        Assert.DoesNotContain("cover 5/Locked", menu);
        Restart();
        Assert.DoesNotContain("cover 5/Locked", Menu());
    }

    /// <summary>
    /// Of the two play presses only one logs an interstitial, and the selection ends on cover 1's
    /// song. Going home and pressing play in the menu keeps that song and logs a second
    /// interstitial.
    /// </summary>
    [Fact]
    public void J07_PlayShowsAnInterstitialAndLoadsTheGame()
    {
        Menu();
        Assert.Contains("scene: Main\n", Do("press 3 play", "press 1 play", "wait 0.1", "show"));
        Assert.Equal("Intro", SongManager.Init.selectedSong.Nama);
        Assert.Equal(1, Count(log.ToString(), "Interstitial shown"));
        var preselected = SongManager.Init.selectedSong;
        Do("press pause", "press home", "wait 0.1", "press play", "wait 0.1");
        Assert.Contains("scene: Main\n", Show());
        Assert.Same(preselected, SongManager.Init.selectedSong);
        Assert.Equal(2, Count(log.ToString(), "Interstitial shown"));
    }

    /// <summary>
    /// Neither note nor music appears at 0.9 s, and both are there by 1.1 s. Over the next 0.5 s
    /// the note falls more than 10 × game.speed, and 3 s later there are more notes and a higher
    /// speed.
    /// </summary>
    [Fact]
    public void J08_NotesStartAfterASecondAndFallFaster()
    {
        Menu();
        Do("press play", "wait 0.9");
        var game = Object.FindObjectOfType<GameManager>();
        Assert.Empty(Notes());
        Assert.False(game.GetComponent<AudioSource>().isPlaying);
        Do("wait 0.2");
        Assert.True(game.GetComponent<AudioSource>().isPlaying);
        var note = Notes().Single();
        var y = note.transform.position.y;
        Engine.Frame(0.5f);
        Assert.True(y - note.transform.position.y > 10 * game.speed);
        var speed = game.speed;
        Do("wait 3");
        Assert.True(Notes().Length > 1);
        Assert.True(game.speed > speed);
    }

    /// <summary>
    /// The test steps 0.01 s at a time until the note is within 0.5 of its button, which must then
    /// be visible. A tap there scores 100, and the note stays active only if it is long.
    /// </summary>
    [Fact]
    public void J09_ATapOnANearNoteGradesItAndScores()
    {
        Game();
        var note = Notes().Single();
        var lane = LaneOf(note);
        Assert.Contains($"lane {lane}: button hidden", Show());
        while (note.transform.position.y - player.lanes[lane - 1].transform.position.y > 0.5f)
            Do("wait 0.01");
        Assert.Contains($"lane {lane}: button shown", Show());
        Do("tap " + lane, "release");
        Assert.Equal(100, Score);
        Assert.Equal(note.longNote, note.gameObject.activeSelf);
    }

    /// <summary>
    /// With its lower edge 4 below the line-cast start, the note passes unhit. On normal, health
    /// drops from 20 to 19, shown as fill 19/20 = 0.95, and the note is hidden and reset to local y
    /// 0.
    /// </summary>
    [Fact]
    public void J10_AMissedNoteCostsOneHealthAndReturnsToItsPool()
    {
        Game();
        var note = Notes().Single();
        Place(note, -4);
        Do("wait 1.5");
        Assert.Equal("0.95", Health);
        Assert.False(note.gameObject.activeSelf);
        Assert.Equal(0f, note.transform.localPosition.y);
    }

    /// <summary>
    /// On hard, with maxHealth 3, three misses pause the game behind a 3 s countdown. Continue
    /// refills health to fill 1. If the countdown runs out (4.1 s), the result is Game Over with no
    /// stars.
    /// </summary>
    [Fact]
    public void J11_AtZeroHealthTheContinueScreenCountsDown()
    {
        var game = Game(hard: true);
        for (int i = 0; i < 3; i++)
            game.ShowCombo("MISS");
        Assert.True(SongManager.Init.Pause);
        Assert.Contains("Continue/Timer: \"3\"", Show());
        Assert.Contains("Continue/Timer: \"2\"", Do("wait 1.05", "show"));
        Do("press continue", "wait 0.1");
        Assert.Equal("1", Health);
        Assert.False(SongManager.Init.Pause);
        Assert.DoesNotContain("Continue", Show());
        for (int i = 0; i < 3; i++)
            game.ShowCombo("MISS");
        var end = Do("wait 4.1", "show");
        Assert.Contains("End/Result: \"Game Over\"", end);
        Assert.DoesNotContain("End/Star", end);
    }

    /// <summary>
    /// A tap at 0.5 scores 100. The song ends between 9.81 s and 10.11 s after play (1.1 + 0.01 +
    /// 8.7, then + 0.3), and the first result sets a new best that the menu shows after a restart.
    /// </summary>
    [Fact]
    public void J12_ACompletedSongShowsAndSavesScoreAndStars()
    {
        Game();
        var song = SongManager.Init.selectedSong;
        var note = Notes().Single();
        Place(note, 0.5f);
        Do("wait 0.01", "tap " + LaneOf(note), "release", "wait 8.7");
        Assert.DoesNotContain("End", Show());
        var end = Do("wait 0.3", "show");
        Assert.Contains("End/Result: \"Complete\"", end);
        Assert.Contains("End/Score: \"100\"", end);
        Assert.Contains("End/New: \"New high score!\"", end);
        Assert.Equal(3, Count(end, "End/Star"));
        Assert.Equal(100, PlayerPrefs.GetInt("BestScore_" + song.Nama, 0));
        Restart();
        var menu = Menu();
        var place = SongManager.Init.songCollection.FindIndex(s => s.Nama == song.Nama) + 1;
        Assert.Equal(3, Count(menu, $"cover {place}/Star"));
        Assert.Contains($"cover {place}/High Score: \"High Score: 100\"", menu);
    }

    /// <summary>
    /// Pause sets timeScale to 0, stops the audio and freezes the note. Retry builds a new
    /// GameManager with timeScale back at 1.
    /// </summary>
    [Fact]
    public void J13_PauseResumeHomeRetryAndExit()
    {
        var game = Game();
        var audio = game.GetComponent<AudioSource>();
        var y = Notes().Single().transform.position.y;
        Do("press pause", "wait 0.5");
        Assert.Equal(0, Time.timeScale);
        Assert.False(audio.isPlaying);
        Assert.Equal(y, Notes().Single().transform.position.y);
        Do("press resume", "wait 0.1");
        Assert.Equal(1, Time.timeScale);
        Assert.True(audio.isPlaying);
        Assert.Contains("scene: Main\n", Do("press pause", "press retry", "wait 0.1", "show"));
        Assert.NotSame(game, Object.FindObjectOfType<GameManager>());
        Assert.Equal(1, Time.timeScale);
        Assert.Contains("scene: Main Menu", Do("press pause", "press home", "wait 0.1", "show"));
        Do("press play", "wait 0.1", "press pause", "press exit");
        Assert.True(Engine.quitting);
    }

    [Fact]
    public void J14_ShareAttachesAScreenshot()
    {
        Game().ClickNoContinue();
        Do("press share");
        Assert.Contains("Share sheet shown with a screenshot", log.ToString());
    }

    /// <summary>
    /// The same AdsManager survives the retry's scene reload. By then the interstitial has been
    /// logged exactly three times.
    /// </summary>
    [Fact]
    public void J15_OneAdsManagerShowsServerAds()
    {
        var ads = AdsManager.instance;
        Game().ClickNoContinue();
        Do("press retry", "wait 0.1");
        Assert.Same(ads, AdsManager.instance);
        var shown = log.ToString();
        Assert.Contains("Banner shown: ca-app-pub-1111111111111111/1000000001", shown);
        Assert.Equal(3, Count(shown, "Interstitial shown: ca-app-pub-1111111111111111/1000000002"));
    }

    [Fact]
    public void J16_ConsentIsStoredAndHidesThePanel()
    {
        Assert.Contains("Consent: panel", Menu());
        Assert.DoesNotContain("Consent", Do("press agree", "show"));
        Restart();
        Assert.DoesNotContain("Consent", Menu());
    }

    [Fact]
    public void J17_RateOpensTheStorePageAndExitOrEscapeQuit()
    {
        Menu();
        Do("press rate");
        Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=com.example.rhythm", log.ToString());
        Do("press exit");
        Assert.True(Engine.quitting);
        Restart();
        Menu();
        Do("key escape");
        Assert.True(Engine.quitting);
    }

    /// <summary>
    /// The logo turns 5 degrees in 2 s, checked to one decimal. The light's green follows
    /// PingPong(t / 5, 1), rising from 0 to 1 over 5 s and falling back, where t is Time.time less
    /// one 1/60 s frame, checked every 0.5 s within 0.02.
    /// </summary>
    [Fact]
    public void J18_DecorTurnsAndChangesColour()
    {
        Menu();
        var logo = Object.FindObjectOfType<SpriteRotator>().transform;
        var z = logo.rotation.eulerAngles.z;
        Do("wait 2");
        Assert.Equal(z + 5f, logo.rotation.eulerAngles.z, 1);
        Game();
        var light = Object.FindObjectOfType<Light>();
        for (int i = 0; i < 20; i++)
        {
            Do("wait 0.5");
            Assert.Equal(Mathf.PingPong((Time.time - 1 / 60f) / 5f, 1f), light.color.g, 0.02f);
        }
    }
}
