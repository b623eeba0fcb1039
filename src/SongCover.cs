/*
 * Drives one song card on the menu. Setup binds the card to an entry of SongManager's collection
 * and restores its lock, high score and stars from PlayerPrefs. It then shows the lock, open or
 * download marker, or starts loading a cached MP3 from persistent storage. The load and download
 * coroutines report progress through imgLoadClip, then store the clip on the shared song entry.
 * UnlockSong plays a rewarded ad and, if the reward is granted, saves the unlock and repeats
 * Setup's marker choice.
 */
using System.Collections;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SongCover : MonoBehaviour
{
    public MainMenu mainMenu;
    public int category;
    protected int index;
    protected bool isLock;
    public AudioClip _audio;
    protected SongSetup _setup;
    public Image imgLoadClip;
    public GameObject[] stars;
    public GameObject objLock, objOpen, objDownload;
    public TMP_Text _textTittle, _textHighscore;

    public void Setup(int ind)
    {
        index = ind;
        _setup = SongManager.Init.songCollection[ind];
        _audio = _setup._music;

        // Only entries that start locked read the saved flag, and its default of 1 keeps them
        // locked until an unlock has stored 0. Entries starting at 0 stay open.
        if (_setup.IsLock > 0)
            _setup.IsLock = PlayerPrefs.GetInt("LOCK_DATA_" + _setup.Nama, 1);

        _setup.highScore = PlayerPrefs.GetInt("BestScore_" + _setup.Nama, 0);
        _setup.star = PlayerPrefs.GetInt("Stars_+" + _setup.Nama, 0);
        _textTittle.text = _setup.Nama;
        _textHighscore.text = "High Score: " + _setup.highScore;
        category = _setup.Category;
        // Any IsLock value other than 1 counts as unlocked.
        isLock = _setup.IsLock == 1;
        objLock.SetActive(false);
        objOpen.SetActive(false);
        objDownload.SetActive(false);

        // Shows the first star-count stars: with 2 saved stars and 3 slots, slots 0 and 1 are on
        // and slot 2 is off.
        for (int i = 0; i < stars.Length; i++)
        {
            if (i < _setup.star)
                stars[i].SetActive(true);
            else
                stars[i].SetActive(false);
        }

        gameObject.SetActive(true);

        // A lock hides every other option. A clip already in memory skips the disk, and a cached
        // file is read before a download is offered.
        if (isLock)
        {
            objLock.SetActive(true);
        }
        else if (_setup._music)
        {
            objOpen.SetActive(true);
        }
        else if (File.Exists(Application.persistentDataPath + "/" + _setup.Nama + ".mp3"))
        {
            StartCoroutine("GetClipFile");
        }
        else
        {
            objDownload.SetActive(true);
        }
    }

    IEnumerator GetClipFile()
    {
        using WWW www = new WWW("file:///" + Application.persistentDataPath + "/" + _setup.Nama + ".mp3");
        while (!www.isDone)
        {
            imgLoadClip.fillAmount = www.progress;
            yield return new WaitForEndOfFrame();
        }

        // On failure the progress bar resets and no marker is switched on.
        if (www.error != null)
        {
            print(www.error);
            imgLoadClip.fillAmount = 0;
            yield break;
        }

        imgLoadClip.fillAmount = 0;
        _audio = www.GetAudioClipCompressed(false);
        _audio.name = _setup.Nama;
        // Writing the clip back to the shared entry makes later Setup calls take the in-memory
        // branch.
        _setup._music = _audio;
        objOpen.SetActive(true);
    }

    IEnumerator DownloadClipFile()
    {
        using WWW www = new WWW("http://songs.example/audio/" + _setup.Nama + ".mp3");
        while (!www.isDone)
        {
            imgLoadClip.fillAmount = www.progress;
            yield return new WaitForEndOfFrame();
        }

        if (www.error != null)
        {
            print(www.error);
            imgLoadClip.fillAmount = 0;
            yield break;
        }

        imgLoadClip.fillAmount = 0;
        // Saved under the same path GetClipFile checks, so later Setup calls load the file from
        // disk instead of downloading it.
        File.WriteAllBytes(Application.persistentDataPath + "/" + _setup.Nama + ".mp3", www.bytes);
        _audio = www.GetAudioClipCompressed(false);
        _audio.name = _setup.Nama;
        _setup._music = _audio;
        objDownload.SetActive(false);
        objOpen.SetActive(true);
    }

    public void PlayGame()
    {
        AdsManager.instance.ShowInterstitial();
        SongManager.Init.selectedSong = _setup;
        SceneManager.LoadScene("Main");
    }

    public void DownloadMusic(Button btn)
    {
        // Disabling the button keeps repeated taps from starting parallel downloads.
        btn.interactable = false;
        StartCoroutine("DownloadClipFile");
    }

    public void UnlockSong()
    {
        // The wait starts only when ShowReward reports that an ad was shown.
        if (AdsManager.instance.ShowReward())
            StartCoroutine(WaitReward());
    }

    IEnumerator WaitReward()
    {
        yield return new WaitForEndOfFrame();
        // Polls every frame until the ad closes, then checks whether the reward was granted.
        while (AdsManager.instance.rewardInShow)
        {
            yield return null;
        }

        if (AdsManager.instance.rewardGet)
        {
            // Unlocks both in memory and in PlayerPrefs, so later Setup calls read 0 and leave the
            // song open.
            _setup.IsLock = 0;
            isLock = false;
            objLock.SetActive(false);
            PlayerPrefs.SetInt("LOCK_DATA_" + _setup.Nama, 0);

            if (isLock)
            {
                objLock.SetActive(true);
            }
            else if (_setup._music)
            {
                objOpen.SetActive(true);
            }
            else if (File.Exists(Application.persistentDataPath + "/" + _setup.Nama + ".mp3"))
            {
                StartCoroutine("GetClipFile");
            }
            else
            {
                objDownload.SetActive(true);
            }
        }
    }
}
