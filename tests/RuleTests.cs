/*
 * These tests pin down the rules the jobs rest on, one at a time. They set PlayerPrefs or
 * SongManager fields before play, place or freeze single notes, or feed grades straight to
 * GameManager.ShowCombo. Scores and health are read back through PlayerTest's screen parsing.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules that the jobs rest on.</summary>
public class RuleTests : PlayerTest
{
    [Fact]
    public void TapsGradeByDistanceLinkAndHold()
    {
        Game();
        var note = Notes().Single();
        var lane = LaneOf(note);
        // The same note is reused for every tap: MOVE is set back to true, the link is set, and
        // the note is placed d above the line-cast start, then tapped after one 0.01 s step.
        void Tap(float d, ButtonNote link = null)
        {
            note.MOVE = true;
            note.link = link;
            Place(note, d);
            Do("wait 0.01", "tap " + lane, "release");
        }
        // Points depend on distance. 0.5 adds 100 (total 100), 1.6 adds 50 (150) and 2 adds 10
        // (160). At 2.6 nothing is added and a miss drops health to 0.95, but a note linked to
        // itself still adds 100 there (260).
        Tap(0.5f);
        Assert.Equal(100, Score);
        Tap(1.6f);
        Assert.Equal(150, Score);
        Tap(2f);
        Assert.Equal(160, Score);
        Tap(2.6f);
        Assert.Equal(160, Score);
        Assert.Equal("0.95", Health);
        Tap(2.6f, note);
        Assert.Equal(260, Score);

        // Holding a long note for 1 s adds at least 200.
        note.MOVE = true;
        note.longNote = true;
        Place(note, 0.5f);
        Do("wait 0.01", "tap " + lane, "wait 1", "release");
        Assert.True(Score >= 460);

        // At 20 above, the button is hidden and the tap changes neither score nor health.
        var score = Score;
        note.MOVE = true;
        Place(note, 20);
        Assert.Contains($"lane {lane}: button hidden", Do("wait 0.01", "tap " + lane, "release", "show"));
        Assert.Equal(score, Score);
        Assert.Equal("0.95", Health);
    }

    /// <summary>
    /// The frozen note leaves only the fed grades. PERFECT alone gives three stars, an added GREAT
    /// gives two and an added MISS gives one. Waiting 10 s reaches the end screen, as J12 shows.
    /// </summary>
    [Theory]
    [InlineData(null, 3)]
    [InlineData("GREAT", 2)]
    [InlineData("MISS", 1)]
    public void StarsFollowTheWorstGrade(string grade, int stars)
    {
        var game = Game();
        Notes().Single().MOVE = false;
        game.ShowCombo("PERFECT");
        if (grade != null)
            game.ShowCombo(grade);
        Assert.Equal(stars, Count(Do("wait 10", "show"), "End/Star"));
    }

    /// <summary>
    /// Both songs that can be preselected get a best of 1000, so this run must leave that value
    /// stored and show no New line.
    /// </summary>
    [Fact]
    public void HighScoreIsStoredOnlyWhenBeaten()
    {
        PlayerPrefs.SetInt("BestScore_Intro", 1000);
        PlayerPrefs.SetInt("BestScore_Warmup", 1000);
        var game = Game();
        Notes().Single().MOVE = false;
        game.ShowCombo("PERFECT");
        var end = Do("wait 10", "show");
        Assert.Contains("End/High Score: \"High Score: 1000\"", end);
        Assert.DoesNotContain("End/New", end);
        Assert.Equal(1000, PlayerPrefs.GetInt("BestScore_" + SongManager.Init.selectedSong.Nama, 0));
    }

    /// <summary>
    /// A stored 0 unlocks Thunder, which is locked by default, while a stored 1 leaves Sunrise
    /// unlocked.
    /// </summary>
    [Fact]
    public void StoredLockCountsOnlyForSongsLockedByDefault()
    {
        PlayerPrefs.SetInt("LOCK_DATA_Thunder", 0);
        PlayerPrefs.SetInt("LOCK_DATA_Sunrise", 1);
        var menu = Menu();
        Assert.Contains("cover 3/Download", menu);
        Assert.Contains("cover 5/Download", menu);
        Assert.DoesNotContain("Locked", menu);
    }

    /// <summary>
    /// All 51 spawned notes must stay active, so the lane's pool has to grow past 50 children.
    /// </summary>
    [Fact]
    public void ALanesPoolGrowsPastFifty()
    {
        Game();
        var spawner = player.lanes[0].spawner;
        for (int i = 0; i < 51; i++)
            spawner.SpawnButton();
        Assert.True(spawner.transform.childCount > 50);
        Assert.Equal(spawner.transform.childCount, Notes().Count(n => LaneOf(n) == 1));
    }

    /// <summary>
    /// With a spawn time of 0, at most one note appears per frame. A note may link to the previous
    /// one only if that note was short and less than 3.2 away in x, and the 300 frames must produce
    /// both cases.
    /// </summary>
    [Fact]
    public void LinksOnlyFromAShortNoteToALaneUnder32Away()
    {
        Menu();
        SongManager.Init.chanceHold = 50;
        SongManager.Init.minHold = SongManager.Init.maxHold = 0;
        SongManager.Init.minSpawnTime = SongManager.Init.maxSpawnTime = 0;
        Do("press play", "wait 1");
        ButtonNote last = null;
        bool lastLong = false;
        int linked = 0, apart = 0;
        for (int frame = 0; frame < 300; frame++)
        {
            var before = Notes();
            Engine.Frame();
            var note = Notes().Except(before).SingleOrDefault();
            if (note == null)
                continue;
            if (last != null)
            {
                var link = !lastLong && Math.Abs(last.transform.position.x - note.transform.position.x) < 3.2f;
                Assert.True(link || note.link != last);
                linked += note.link == last ? 1 : 0;
                apart += link ? 0 : 1;
            }
            last = note;
            lastLong = note.longNote;
        }
        Assert.True(linked > 0 && apart > 0);
    }

    /// <summary>
    /// After the rename the download fails: the button stays not interactable and no Missing.mp3 is
    /// written.
    /// </summary>
    [Fact]
    public void AFailedDownloadLeavesItsButtonDisabled()
    {
        Menu();
        SongManager.Init.songCollection[2].Nama = "Missing";
        var menu = Do("press 3 download", "wait 0.1", "show");
        Assert.Contains("cover 3/Download: button, not interactable", menu);
        Assert.DoesNotContain("cover 3/Open", menu);
        Assert.False(File.Exists(Path.Combine(data, "Missing.mp3")));
    }

    /// <summary>
    /// With isRemove stored, continuing after three hard misses shows no rewarded video and leaves
    /// the panel up, and no interstitial is logged either.
    /// </summary>
    [Fact]
    public void RemovedAdsShowNoInterstitialNorRewardedVideo()
    {
        PlayerPrefs.SetInt("isRemove", 1);
        Restart();
        var game = Game(hard: true);
        for (int i = 0; i < 3; i++)
            game.ShowCombo("MISS");
        Do("press continue", "wait 0.1");
        Assert.Contains("Continue: panel", Show());
        Assert.DoesNotContain("Interstitial shown", log.ToString());
        Assert.DoesNotContain("Rewarded video shown", log.ToString());
    }
}
