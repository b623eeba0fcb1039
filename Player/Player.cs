// The start: does Unity's part and no more. Builds the game's three scenes from its own components,
// runs frames on the engine stand-in, turns typed commands into taps and button presses and prints
// what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Player
{
    readonly TextWriter screen;
    readonly List<(string name, GameObject obj, Action press)> buttons = new List<(string, GameObject, Action)>();
    GameObject coverList;
    public ButtonChecker[] lanes = new ButtonChecker[0];

    public Player(string dataPath, TextWriter screen)
    {
        this.screen = screen;
        Engine.Reset();
        Directory.CreateDirectory(dataPath);
        Application.persistentDataPath = dataPath;
        Application.identifier = "com.example.rhythm";
        SceneManager.Register("Splash", BuildSplash);
        SceneManager.Register("Main Menu", BuildMenu);
        SceneManager.Register("Main", BuildGame);
        SceneManager.LoadScene(0);
        Engine.Frame();
    }

    static void Main()
    {
        var player = new Player(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "com.example.rhythm"), Console.Out);
        string line;
        while (!Engine.quitting && (line = Console.ReadLine()) != null)
            player.Command(line);
    }

    public void Command(string line)
    {
        var word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries).Append("").ToArray();
        switch (word[0])
        {
            case "wait":
                float.TryParse(word[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds);
                for (var frames = Math.Round(seconds * 60); frames > 0 && !Engine.quitting; frames--)
                    Engine.Frame();
                break;
            case "press":
                var name = string.Join(" ", word.Skip(1)).Trim();
                Buttons().FirstOrDefault(b => b.name == name && Shown(b.obj)).press?.Invoke();
                break;
            case "tap":
                if (int.TryParse(word[1], out var lane) && lane >= 1 && lane <= lanes.Length && lanes[lane - 1])
                    Mouse(lanes[lane - 1].transform.position, true);
                break;
            case "release":
                Mouse(Input.mousePosition, false);
                break;
            case "key":
                Input.keyDown = word[1] == "escape" ? KeyCode.Escape : KeyCode.None;
                Engine.Frame();
                break;
            case "show":
                Show();
                break;
            default:
                screen.WriteLine("commands: wait SECONDS, press NAME, tap LANE, release, key escape, show");
                break;
        }
    }

    static void Mouse(Vector3 position, bool down)
    {
        Input.mousePosition = position;
        Input.mouseDown = down;
        Engine.Frame();
    }

    static bool Shown(GameObject obj) => obj && obj.activeInHierarchy && (obj.GetComponent<Button>()?.interactable ?? true);

    IEnumerable<SongCover> Covers() =>
        Enumerable.Range(0, coverList ? coverList.transform.childCount : 0).Select(i => coverList.transform.GetChild(i).gameObject)
            .Where(g => g.activeInHierarchy).Select(g => g.GetComponent<SongCover>());

    IEnumerable<(string name, GameObject obj, Action press)> Buttons()
    {
        var place = 0;
        foreach (var cover in Covers())
        {
            place++;
            yield return (place + " play", cover.objOpen, cover.PlayGame);
            yield return (place + " download", cover.objDownload, () => cover.DownloadMusic(cover.objDownload.GetComponent<Button>()));
            yield return (place + " unlock", cover.objLock, cover.UnlockSong);
        }
        foreach (var button in buttons.ToList())
            yield return button;
    }

    void Show()
    {
        screen.WriteLine("scene: " + SceneManager.GetActiveScene().name);
        var place = 0;
        foreach (var root in SceneManager.GetActiveScene().GetRootGameObjects())
            Print(root, "", ref place);
        for (int i = 0; i < lanes.Length && lanes[i]; i++)
        {
            var notes = Enumerable.Range(0, lanes[i].spawner.transform.childCount).Select(n => lanes[i].spawner.transform.GetChild(n))
                .Where(n => n.gameObject.activeSelf).Select(n => (n.position.y - lanes[i].transform.position.y).ToString("0.0", CultureInfo.InvariantCulture));
            screen.WriteLine($"lane {i + 1}: button {(lanes[i].GetComponent<SpriteRenderer>().enabled ? "shown" : "hidden")}; notes above it: {string.Join(" ", notes)}");
        }
    }

    void Print(GameObject obj, string path, ref int place)
    {
        if (!obj.activeSelf)
            return;
        path += obj.GetComponent<SongCover>() ? "cover " + ++place : obj.name;
        var parts = new List<string>();
        if (obj.GetComponent<TMP_Text>() is TMP_Text text && text)
            parts.Add('"' + text.text + '"');
        if (obj.GetComponent<Image>() is Image image && image)
            parts.Add(image.sprite ? image.sprite.name : "fill " + image.fillAmount.ToString("0.##", CultureInfo.InvariantCulture));
        if (obj.GetComponent<UIElement>())
            parts.Add("panel");
        if (obj.GetComponent<Button>() is Button button && button)
            parts.Add(button.interactable ? "button" : "button, not interactable");
        if (parts.Count > 0)
            screen.WriteLine(path + ": " + string.Join(", ", parts));
        for (int i = 0; i < obj.transform.childCount; i++)
            Print(obj.transform.GetChild(i).gameObject, path + "/", ref place);
    }

    static T Add<T>(string name, GameObject parent = null, float x = 0, float y = 0) where T : Component, new()
    {
        var obj = new GameObject(name);
        obj.transform.parent = parent ? parent.transform : null;
        obj.transform.localPosition = new Vector3(x, y);
        return obj.AddComponent<T>();
    }

    GameObject Button(string command, string name, GameObject parent, Action press)
    {
        var obj = Add<Button>(name, parent).gameObject;
        buttons.Add((command, obj, press));
        return obj;
    }

    static Sprite Sprite(string name) => new Sprite { name = name };

    static GameObject[] Stars(GameObject parent) => Enumerable.Range(1, 3).Select(i =>
    {
        var star = Add<Image>("Star " + i, parent);
        star.sprite = Sprite("star");
        return star.gameObject;
    }).ToArray();

    static SongSetup LocalSong(int id, string name, int category) =>
        new SongSetup { ID = id, Nama = name, Category = category, _music = AudioClip.Create(name, 8000 * 6, 1, 8000, false) };

    void BuildSplash()
    {
        buttons.Clear();
        var songs = Add<SongManager>("Song Manager");
        songs.maxHealthNormal = 20;
        songs.maxHealthHard = 3;
        songs.minSpawnTimeNormal = 0.8f;
        songs.maxSpawnTimeNormal = 1.6f;
        songs.minSpawnTimeHard = 0.4f;
        songs.maxSpawnTimeHard = 0.8f;
        songs.startSpeedNormal = 0.1f;
        songs.speedMultiplierNormal = 0.002f;
        songs.startSpeedHard = 0.15f;
        songs.speedMultiplierHard = 0.004f;
        songs.chanceHoldHard = 30;
        songs.songCollection.Add(LocalSong(1, "Intro", 0));
        songs.songCollection.Add(LocalSong(2, "Warmup", 2));
        Add<AdsManager>("Ads Manager").isOnlineAds = true;
        Add<SplashScreen>("Splash");
    }

    void BuildMenu()
    {
        buttons.Clear();
        var menu = Add<MainMenu>("Menu");
        menu.gameObject.AddComponent<AudioSource>();
        menu.spriteNormal = new[] { Sprite("normal tab"), Sprite("normal tab, chosen") };
        menu.spriteHard = new[] { Sprite("hard tab"), Sprite("hard tab, chosen") };
        menu.imgNormal = Button("normal", "Normal", null, () => menu.ChooseLevel(true)).AddComponent<Image>();
        menu.imgHard = Button("hard", "Hard", null, () => menu.ChooseLevel(false)).AddComponent<Image>();
        menu.imgNormal.sprite = menu.spriteNormal[1];
        menu.imgHard.sprite = menu.spriteHard[0];

        coverList = new GameObject("Songs");
        var cover = menu._prefabCover = Add<SongCover>("Cover", coverList);
        cover.mainMenu = menu;
        cover._textTittle = Add<TMP_Text>("Title", cover.gameObject);
        cover._textHighscore = Add<TMP_Text>("High Score", cover.gameObject);
        cover.objLock = Add<Button>("Locked", cover.gameObject).gameObject;
        cover.objOpen = Add<Button>("Open", cover.gameObject).gameObject;
        cover.objDownload = Add<Button>("Download", cover.gameObject).gameObject;
        cover.imgLoadClip = Add<Image>("Load Bar", cover.gameObject);
        cover.imgLoadClip.fillAmount = 0;
        cover.stars = Stars(cover.gameObject);
        cover.gameObject.SetActive(false);

        Button("play", "Play", null, menu.PlayGame);
        Button("rate", "Rate", null, menu.ClickRate);
        Button("exit", "Exit", null, menu.ClickExit);
        var consent = Add<UIElement>("Consent");
        var gdpr = consent.gameObject.AddComponent<GDPR>();
        Button("agree", "Agree", consent.gameObject, () => { gdpr.Agree(); consent.Hide(false); });
        Add<SpriteRotator>("Logo");
    }

    void BuildGame()
    {
        buttons.Clear();
        var game = Add<GameManager>("Game");
        game.gameObject.AddComponent<AudioSource>();
        game.scoreIncreaser = new[] { 100, 50, 10 };

        var note = Add<ButtonNote>("Note");
        note.gameObject.layer = 8;
        note.gameObject.AddComponent<BoxCollider2D>();
        note.line = note.gameObject.AddComponent<LineRenderer>();
        note.gameObject.SetActive(false);
        game._spawner = new ButtonSpawner[4];
        lanes = new ButtonChecker[4];
        for (int i = 0; i < 4; i++)
        {
            var lane = new GameObject("Lane " + (i + 1));
            lane.transform.position = new Vector3(i * 2 - 3, 0);
            var spawner = game._spawner[i] = Add<ButtonSpawner>("Spawner", lane, 0, 15);
            spawner.prefabButton = note;
            var checker = lanes[i] = Add<ButtonChecker>("Button", lane, 0, -15);
            checker.transform.localPosition = new Vector3(0, -15, -1);
            checker.spawner = spawner;
            checker.mask = 1 << 8;
            checker.gameObject.AddComponent<SpriteRenderer>();
            checker.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(2, 2);
        }
        var below = Add<ButtonDisabler>("Disabler", null, 0, -19).gameObject.AddComponent<BoxCollider2D>();
        below.size = new Vector2(10, 2);
        below.isTrigger = true;
        game._comboParticle = new[] { "Perfect", "Great", "Bad", "Miss" }.Select(n => Add<ParticleSystem>(n)).ToArray();
        game.textScore = Add<TMP_Text>("Score");
        game.healthBar = Add<Image>("Health");

        var paused = new GameObject("Paused");
        Button("resume", "Resume", paused, () => { game.ClickResume(); paused.SetActive(false); });
        Button("pause", "Pause", null, () => { game.ClickPause(); paused.SetActive(true); });
        Button("home", "Home", paused, game.ClickHome);
        Button("retry", "Retry", paused, game.ClickRetry);
        Button("exit", "Exit", paused, game.ClickExit);
        paused.SetActive(false);

        game._continueScreen = Add<UIElement>("Continue");
        game.txtTimer = Add<TMP_Text>("Timer", game._continueScreen.gameObject);
        Button("continue", "Yes", game._continueScreen.gameObject, game.ClickYesContinue);
        Button("nocontinue", "No", game._continueScreen.gameObject, game.ClickNoContinue);
        game._continueScreen.gameObject.SetActive(false);

        var end = (game._completeScreen = Add<UIElement>("End")).gameObject;
        game.txtEndResult = Add<TMP_Text>("Result", end);
        game._textScoreEnd = Add<TMP_Text>("Score", end);
        game._textHighScore = Add<TMP_Text>("High Score", end);
        game._newHighScoreView = Add<TMP_Text>("New", end).gameObject;
        game._newHighScoreView.GetComponent<TMP_Text>().text = "New high score!";
        game.stars = Stars(end);
        Button("home", "Home", end, game.ClickHome);
        Button("retry", "Retry", end, game.ClickRetry);
        Button("share", "Share", end, game.Share);
        Button("exit", "Exit", end, game.ClickExit);
        end.SetActive(false);

        var light = Add<LightColorChanger>("Light");
        light.gameObject.AddComponent<Light>();
        light._gradient = new Gradient { colorKeys = new[] { new GradientColorKey(new Color(1, 0, 1), 0), new GradientColorKey(new Color(0, 1, 1), 1) } };
    }
}
