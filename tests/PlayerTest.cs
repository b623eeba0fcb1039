using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the player's scenes on the engine stand-in, with the song server stand-in in-process; each
/// test starts from empty PlayerPrefs in a new persistentDataPath.
/// </summary>
public abstract class PlayerTest
{
    static readonly int port = SongServer.Start(0);
    protected readonly string data = Directory.CreateTempSubdirectory().FullName;
    protected readonly StringWriter log = new StringWriter();
    readonly StringWriter screen = new StringWriter();
    protected Player player;

    protected PlayerTest()
    {
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
        Console.SetError(log);
        Restart();
    }

    protected void Restart() => player = new Player(data, screen);

    protected string Do(params string[] commands)
    {
        screen.GetStringBuilder().Clear();
        foreach (var command in commands)
            player.Command(command);
        return screen.ToString();
    }

    protected string Show() => Do("show");
    protected string Menu() => Do("wait 2", "show");
    protected int Score => int.Parse(Regex.Match(Show(), "^Score: \"(\\d+)\"", RegexOptions.Multiline).Groups[1].Value);
    protected string Health => Regex.Match(Show(), "^Health: fill ([\\d.]+)", RegexOptions.Multiline).Groups[1].Value;

    /// <summary>Starts the preselected song; unless asked for more, only its first note spawns.</summary>
    protected GameManager Game(bool hard = false, bool oneNote = true)
    {
        Do("wait 2", hard ? "press hard" : "show");
        if (oneNote)
            SongManager.Init.minSpawnTime = SongManager.Init.maxSpawnTime = 1000;
        Do("press play", "wait 1.1");
        return UnityEngine.Object.FindObjectOfType<GameManager>();
    }

    protected ButtonNote[] Notes() => player.lanes.SelectMany(l => Enumerable.Range(0, l.spawner.transform.childCount)
        .Select(i => l.spawner.transform.GetChild(i).GetComponent<ButtonNote>())).Where(n => n.gameObject.activeSelf).ToArray();

    protected int LaneOf(ButtonNote note) => Array.FindIndex(player.lanes, l => l.spawner.transform == note.transform.parent) + 1;

    /// <summary>Puts the note's lower edge d above the start of its lane button's line cast.</summary>
    protected void Place(ButtonNote note, float d)
    {
        var box = note.GetComponent<BoxCollider2D>();
        var button = player.lanes[LaneOf(note) - 1].transform.position;
        note.transform.position = new Vector3(button.x, button.y - 1.5f + d - box.offset.y + box.size.y / 2);
    }

    protected static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;
}
