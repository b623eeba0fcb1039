/*
 * Runs one song. Start copies the selected song and the difficulty settings from SongManager,
 * waits a second, then starts the music and sets the play flag. While playing, Update raises note
 * speed over time, and CountSpawn releases notes from a random lane spawner, sometimes linking two
 * into a hold. ShowCombo scores every judgement; misses drain health, and at zero health play
 * pauses behind a continue screen that either times out into EndGame or revives the player through
 * a rewarded ad. When the music stops, WaitForEnd waits for every lane to empty, then EndGame
 * saves the high score and stars to PlayerPrefs and shows the result screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DoozyUI;
using TMPro;
using VoxelBusters.NativePlugins;

public class GameManager : MonoBehaviour
{
    public ButtonSpawner[] _spawner;
    public ParticleSystem[] _comboParticle;

    [Header("UI")]
    public UIElement _completeScreen;
    public UIElement _continueScreen;
	public TMP_Text txtEndResult;
    public TMP_Text txtTimer;

    public TMP_Text _textScoreEnd;
    public TMP_Text _textHighScore;
    public GameObject _newHighScoreView;

    public GameObject[] stars;

    public Image healthBar;

    [Header("Spawn")]
    public float minSpawnTime;
    public float maxSpawnTime;

    [Header("Speed")]
    public float startSpeed;
    public float speedMultiplier;

    [Header("Score")]
    [Tooltip("0 = Perfect Score, 1 = Great Score, 2 = Bad Score")]
    public int[] scoreIncreaser = new int[3];

    public TMP_Text textScore;

    protected int _score;
    protected AudioSource _audio;

    public float speed { get; protected set; }

    protected float spawnTime;
    protected bool play;
    protected ButtonNote lastNote;
    protected int currentHealth;
    protected int maxHealth;

    protected int countPerfect = 0;
    protected int countGreat = 0;
    protected int countBad = 0;
    protected int countMiss = 0;

    protected bool clearGame;

    // Use this for initialization
    IEnumerator Start()
    {
        Time.timeScale = 1;
        Input.multiTouchEnabled = true;
        Resources.UnloadUnusedAssets();
        play = false;
        _score = 0;
        _audio = GetComponent<AudioSource>();
        _newHighScoreView.SetActive(false);

        // Health starts at the difficulty's maximum, and a rewarded continue resets it to that
        // same maximum.
        currentHealth = maxHealth = SongManager.Init.maxHealth;

        _audio.clip = SongManager.Init.selectedSong._music;
        minSpawnTime = SongManager.Init.minSpawnTime;
        maxSpawnTime = SongManager.Init.maxSpawnTime;
        startSpeed = SongManager.Init.startSpeed;
        speedMultiplier = SongManager.Init.speedMultiplier;

        // The one-second wait delays music and spawning; until play is set, Update only refreshes
        // the HUD and ShowCombo ignores judgements.
        yield return new WaitForSeconds(1f);
        _audio.Play();
        speed = startSpeed;
        spawnTime = 0f;
        play = true;
    }

    // Update is called once per frame
    void Update()
    {
        textScore.text = _score.ToString();
        // currentHealth is cast to float before dividing so that partial health is not truncated
        // to 0 by integer division; 3 of 5 gives 0.6.
        healthBar.fillAmount = (float)currentHealth / maxHealth;
        if (!play)
            return;

        // Speed grows linearly: a multiplier of 0.01 adds 0.6 after a minute of play.
        speed += speedMultiplier * Time.deltaTime;
        CountSpawn();

        
        // A paused AudioSource also reports not playing, so the pause check stops a pause from
        // ending the song; WaitForEnd clears play at once, so this branch starts only one
        // coroutine.
        if(!_audio.isPlaying && !SongManager.Init.Pause)
        {
            print("Audio stop");
            StartCoroutine("WaitForEnd");
        }
    }

    IEnumerator WaitForEnd()
    {
        play = false;
        bool wait = true;
        // Polls once per frame until every lane's spawner reports no active note, then waits three
        // more seconds before ending with a clear.
        while (wait)
        {
            wait = false;
            for (int i = 0; i < _spawner.Length; i++)
            {
                if (!_spawner[i].CheckDone())
                {
                    wait = true;
                    break;
                }
            }
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForSeconds(3f);
        clearGame = true;
        EndGame();
    }

    public void EndGame()
    {

        AdsManager.instance.ShowInterstitial();

        SongManager.Init.Pause = true;
        _textScoreEnd.text = _score.ToString();

        _newHighScoreView.SetActive(false);

        // Beating the stored high score updates the song and saves the new score under BestScore_
        // plus the song name.
        if (SongManager.Init.selectedSong.highScore < _score)
        {
            _newHighScoreView.SetActive(true);
            SongManager.Init.selectedSong.highScore = _score;
            PlayerPrefs.SetInt("BestScore_" + SongManager.Init.selectedSong.Nama, _score);
        }

        _textHighScore.text = "High Score: " + SongManager.Init.selectedSong.highScore;

        int starCounts = 0;
        // Stars are awarded only on a clear: 3 for all PERFECT, 2 if there is any GREAT, 1 if
        // there is any BAD or MISS; a game over leaves 0.
        if (clearGame)
        {
            txtEndResult.text = "Complete";
            if (countBad > 0 || countMiss > 0)
                starCounts = 1;
            else if (countGreat > 0)
                starCounts = 2;
            else
                starCounts = 3;
        }
        else
            txtEndResult.text = "Game Over";

        // Stars are stored per song name under "Stars_+" plus the name, the key SongCover reads.
        if (SongManager.Init.selectedSong.star < starCounts)
        {
            SongManager.Init.selectedSong.star = starCounts;
            PlayerPrefs.SetInt("Stars_+" + SongManager.Init.selectedSong.Nama, starCounts);
        }

        // The first starCounts star objects are shown and the rest are hidden.
        for (int i = 0; i < stars.Length; i++)
        {
            if (i < starCounts)
                stars[i].SetActive(true);
            else
                stars[i].SetActive(false);
        }

        _completeScreen.Show(false);
    }

    public void ClickHome()
    {
        ClickResume();
        SceneManager.LoadScene("Main Menu");
    }

    public void ClickRetry()
    {
        AdsManager.instance.ShowInterstitial();
        ClickResume();
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public void Share()
    {
        ShareSheet _shareSheet = new ShareSheet();
        _shareSheet.AttachScreenShot();
        NPBinding.Sharing.ShowView(_shareSheet, null);
    }

    public void ClickExit()
    {
        Application.Quit();
    }

    public void ClickResume()
    {
        Time.timeScale = 1;
        SongManager.Init.Pause = false;
        _audio.UnPause();
    }

    public void ClickPause()
    {
        // A timeScale of 0 halts deltaTime-driven motion and WaitForSeconds; ClickResume restores
        // it, and ClickHome and ClickRetry call it before loading a scene.
        Time.timeScale = 0f;
        SongManager.Init.Pause = true;
        _audio.Pause();
    }

    protected void CountSpawn()
    {
        spawnTime -= Time.deltaTime;
        // After a hold note, the next spawn waits an extra increaser/2.5 seconds; a hold of 4 adds
        // 1.6 s, because spawnTime must fall below -1.6.
        if ((lastNote == null && spawnTime < 0) || (lastNote != null && spawnTime + lastNote.increaser / 2.5f < 0f))
        {
            int _random = Random.Range(0, _spawner.Length);
            ButtonNote _button = _spawner[_random].SpawnButton();

            // When the previous note is a short one, a chance roll can link it to the new note if
            // their lanes are less than 3.2 units apart, making the pair one hold.
            if (lastNote && !lastNote.longNote && UnityEngine.Random.Range(0, 100) < SongManager.Init.chanceHold)
            {
                if( Mathf.Abs(lastNote.transform.position.x - _button.transform.position.x) < 3.2f)
                {
                    _button.link = lastNote;
                    lastNote.SetLink(_button);
                }
            }

            lastNote = _button;
            spawnTime = Random.Range(minSpawnTime, maxSpawnTime);
        }
    }

    public void ShowCombo(string combo)
    {
        if (!play)
            return;

        switch (combo)
        {
            case "PERFECT":
                // scoreIncreaser indexes 0, 1 and 2 match PERFECT, GREAT and BAD; MISS adds no
                // score and plays particle 3, so _comboParticle needs four entries.
                _score += scoreIncreaser[0];
                _comboParticle[0].Play();
                countPerfect++;
                break;
            case "GREAT":
                _score += scoreIncreaser[1];
                _comboParticle[1].Play();
                countGreat++;
                break;
            case "BAD":
                _score += scoreIncreaser[2];
                _comboParticle[2].Play();
                countBad++;
                break;
            case "MISS":
                _comboParticle[3].Play();
                currentHealth--;
                countMiss++;
                // Pause halts note movement and blocks taps while the continue screen counts down.
                if (currentHealth <= 0)
                {
                    SongManager.Init.Pause = true;
                    _continueScreen.Show(false);
                    StartCoroutine(Countdown());
                }
                break;
        }
    }

    IEnumerator Countdown()
    {
        int timer = 3;
        // Shows 3, 2, 1 and 0 a second apart; hiding the continue screen, as a paid-out reward
        // does, stops the countdown before it can end the game.
        while(timer >= 0)
        {
            txtTimer.text = timer.ToString();
            yield return new WaitForSeconds(1f);
            timer--;
            if (!_continueScreen.isVisible)
                yield break;
        }
        if (!_continueScreen.isVisible)
            yield break;

        ClickNoContinue();
    }

    public void ClickNoContinue()
    {
        play = false;
        clearGame = false;
        EndGame();
    }

    public void ClickYesContinue()
    {
        if (AdsManager.instance.ShowReward())
            StartCoroutine(WaitReward());
    }

    IEnumerator WaitReward()
    {
        // Waits one frame, then polls rewardInShow, which ShowReward set to true and the ad's
        // close handler clears.
        yield return new WaitForEndOfFrame();
        while (AdsManager.instance.rewardInShow)
            yield return null;

        // Only a paid-out reward restores full health and resumes play; otherwise the continue
        // screen stays open.
        if (AdsManager.instance.rewardGet)
        {
            currentHealth = maxHealth;
            SongManager.Init.Pause = false;
            _continueScreen.Hide(false);
        }
    }
}
