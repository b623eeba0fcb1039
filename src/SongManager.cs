/*
 * Holds the persistent song catalog and difficulty settings, which the game scene reads through
 * the static Init accessor. Awake keeps the first instance across scenes, applies Normal
 * difficulty and picks a random song from the serialized list; later copies destroy themselves.
 * Start then downloads a JSON song array from the server, appends the entries meant for this app,
 * and sets doneGetData when finished. SetDifficult copies either the Normal or the Hard field set
 * into the unsuffixed properties that GameManager and ButtonNote read.
 */
using UnityEngine;
using System.Collections;
using Newtonsoft.Json;
using System.Collections.Generic;
using System;

/// <summary>
/// One song entry, filled in from the inspector or from the downloaded JSON; GameManager also
/// writes this run's results into highScore and star.
/// </summary>
[Serializable]
public class SongSetup
{
    public AudioClip _music;
    public int ID;
    public string Nama;
    public int Category;

    public string Path;

    public int highScore;
    public int star;

    public int IsLock;
}

public class SongManager : MonoBehaviour
{
    protected static SongManager _instance;
    public static SongManager Init{
        get{return _instance;}
    }

    public const string addr = "http://songs.example/catalog/";
    public const string php = "PHP/";

    public SongSetup selectedSong;
    public List<SongSetup> songCollection = new List<SongSetup>();

    public bool Pause = false;

    public int maxHealthNormal;
    public int maxHealthHard;

    [Header("Spawn")]
    public float minSpawnTimeNormal;
    public float maxSpawnTimeNormal;

    public float minSpawnTimeHard;
    public float maxSpawnTimeHard;

    [Header("Speed")]
    public float startSpeedNormal;
    public float speedMultiplierNormal;

    public float startSpeedHard;
    public float speedMultiplierHard;

    public float minSpawnTime{get;set;}
    public float maxSpawnTime{get;set;}
    public float startSpeed{get;set;}
    public float speedMultiplier{get;set;}

    public int maxHealth{get;set;}

    public int minHoldNormal = 2;
    public int maxHoldNormal = 5;
    public float chanceHoldNormal = 20f;

    public int minHoldHard = 2;
    public int maxHoldHard = 5;
    public float chanceHoldHard = 20f;

    public int minHold{get;set;}
    public int maxHold{get;set;}
    public float chanceHold{get;set;}

    public bool doneGetData{get;set;}

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(transform.gameObject);
            SetDifficult(true);

            if (songCollection.Count > 0){
                // The random pick can only use inspector songs, because the download happens
                // later, in Start.
                selectedSong = songCollection[UnityEngine.Random.Range(0, songCollection.Count)];
            }

        }
        else if (this != _instance)
        {
            Destroy(gameObject);
        }
    }

    void Start(){
        doneGetData = false;
        StartCoroutine("GetData");
   }

    public void SetDifficult(bool isNormal)
    {
        if (isNormal)
        {
            minSpawnTime = minSpawnTimeNormal;
            maxSpawnTime = maxSpawnTimeNormal;
            startSpeed = startSpeedNormal;
            speedMultiplier = speedMultiplierNormal;
            maxHealth = maxHealthNormal;
            minHold = minHoldNormal;
            maxHold = maxHoldNormal;
            chanceHold = chanceHoldNormal;
        }
        else
        {
            minSpawnTime = minSpawnTimeHard;
            maxSpawnTime = maxSpawnTimeHard;
            startSpeed = startSpeedHard;
            speedMultiplier = speedMultiplierHard;
            maxHealth = maxHealthHard;
            minHold = minHoldHard;
            maxHold = maxHoldHard;
            chanceHold = chanceHoldHard;
        }
    }

    IEnumerator GetData()
    {
        WWW www = new WWW(addr + php + "GetDatabase.php");
        Debug.Log(addr + php + "GetDatabase.php");
        // Polls each frame, logging progress, until the request completes.
        while(!www.isDone)
        {
            Debug.Log(www.progress);
            yield return new WaitForEndOfFrame();
        }

        if (!string.IsNullOrEmpty(www.error))
        {
            print(www.error);
            yield break;
        }

        print(www.text);

        SongSetup[] musik = JsonConvert.DeserializeObject<SongSetup[]>(www.text);

        for (int i = 0; i < musik.Length; i++)
        {
            // An entry with an empty Path applies to every build; otherwise its Path must equal
            // this app's identifier for the entry to be added.
            if (string.IsNullOrEmpty(musik[i].Path) || musik[i].Path == Application.identifier)
                songCollection.Add(musik[i]);
        }

        // doneGetData stays false when the request fails, because the error branch exits before
        // reaching this line.
        doneGetData = true;
	}

    // Update is called once per frame
    void Update()
    {

    }
}
