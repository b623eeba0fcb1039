/*
 * Builds the song menu. A coroutine plays any song that is already selected, then clones one cover
 * per song known at start. It then waits for SongManager's data fetch and appends covers for any
 * songs added since. The difficulty buttons filter which covers are visible and pass the choice on
 * to SongManager, and the other handlers open the app's store page, quit, or load the "Main"
 * scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour
{
    public SongCover _prefabCover;
    public Image imgNormal, imgHard;
    public Sprite[] spriteNormal, spriteHard;
    protected AudioSource _audio;
    /// <summary>
    /// Covers are added in song-collection order, so Count is also the index of the next song that
    /// still needs a cover.
    /// </summary>
    protected List<SongCover> listCover = new List<SongCover>();

    private IEnumerator Start()
    {
        _audio = GetComponent<AudioSource>();

        // Wait for refresh data
        yield return new WaitForEndOfFrame();
        // Previews the current selection, if there is one, once the end-of-frame wait has passed.
        if (SongManager.Init.selectedSong != null)
        {
            _audio.clip = SongManager.Init.selectedSong._music;
            _audio.Play();
        }

        // Add not lock song cover on the menu
        for (int i = 0; i < SongManager.Init.songCollection.Count; i++)
        {
            Debug.Log("b4 " + i);
            // Each clone is parented beside the prefab, so the prefab serves as the template
            // inside the same layout.
            SongCover _tempCover = Instantiate(_prefabCover, _prefabCover.transform.parent);
            _tempCover.Setup(i);
            listCover.Add(_tempCover);
        }

        // Wait for get list of song
        while (!SongManager.Init.doneGetData)
        {
            yield return null;
        }

        yield return new WaitForEndOfFrame();
        // Add lock song cover on the menu
        for (int i = listCover.Count; i < SongManager.Init.songCollection.Count; i++)
        {
            Debug.Log("test " + i);
            SongCover _tempCover = Instantiate(_prefabCover, _prefabCover.transform.parent);
            _tempCover.Setup(i);
            listCover.Add(_tempCover);
        }
    }

    /// <summary>
    /// Category 0 covers appear in both modes, category 1 only in normal and category 2 only in
    /// hard. Sprite index 1 marks the chosen button and index 0 the other one.
    /// </summary>
    public void ChooseLevel(bool isNormal)
    {
        if (isNormal)
        {
            imgNormal.sprite = spriteNormal[1];
            imgHard.sprite = spriteHard[0];

            for (int i = 0; i < listCover.Count; i++)
            {
                if (listCover[i].category == 0 || listCover[i].category == 1)
                {
                    listCover[i].gameObject.SetActive(true);
                }
                else
                {
                    listCover[i].gameObject.SetActive(false);
                }
            }
        }
        else
        {
            imgNormal.sprite = spriteNormal[0];
            imgHard.sprite = spriteHard[1];

            for (int i = 0; i < listCover.Count; i++)
            {
                if (listCover[i].category == 0 || listCover[i].category == 2)
                {
                    listCover[i].gameObject.SetActive(true);
                }
                else
                {
                    listCover[i].gameObject.SetActive(false);
                }
            }
        }

        SongManager.Init.SetDifficult(isNormal);
    }

    public void ClickRate()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=" + Application.identifier);
    }

    public void ClickExit()
    {
        Application.Quit();
    }

    public void PlayGame()
    {
        // Does nothing while no song is selected.
        if (SongManager.Init.selectedSong != null)
        {
            AdsManager.instance.ShowInterstitial();
            SceneManager.LoadScene("Main");
        }
    }

    private void Update()
    {
        // Escape also arrives from the Android back button, so back quits from the menu.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }
}
