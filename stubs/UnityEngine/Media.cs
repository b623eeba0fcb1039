// Stand-in for the Unity engine (UnityEngine), not Unity itself: audio, web requests, saved prefs,
// the application and the parts that only draw, with only the members that src/ and Player/ use.
// Nothing is drawn or heard: a clip is only a length, and a playing source only counts time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using NLayer;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };

        internal static AudioClip FromMp3(byte[] bytes) =>
            new AudioClip { length = (float)new MpegFile(new MemoryStream(bytes)).Duration.TotalSeconds };
    }

    /// <summary>A playing source advances with unscaled time and stops at its clip's end.</summary>
    public class AudioSource : Component
    {
        public AudioClip clip;
        float played;
        bool playing, paused;

        public bool isPlaying => playing && !paused;

        public void Play()
        {
            playing = clip;
            paused = false;
            played = 0;
        }

        public void Pause() => paused = true;
        public void UnPause() => paused = false;

        internal override void Tick()
        {
            if (isPlaying && (played += Time.frame) >= clip.length)
                playing = false;
        }
    }

    /// <summary>
    /// Fetches the url when made (http through HttpClient, which honours http_proxy; file:// from
    /// disk), so it is done within the frame that asks.
    /// </summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient http = new HttpClient();
        public bool isDone => true;
        public float progress => 1;
        public string error { get; }
        public byte[] bytes { get; } = new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);

        public WWW(string url)
        {
            try
            {
                if (url.StartsWith("file://"))
                    bytes = File.ReadAllBytes(url.Substring("file://".Length));
                else
                {
                    var response = http.GetAsync(url).Result;
                    bytes = response.Content.ReadAsByteArrayAsync().Result;
                    if (!response.IsSuccessStatusCode)
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.GetBaseException().Message;
            }
        }

        public AudioClip GetAudioClipCompressed(bool threeD) => AudioClip.FromMp3(bytes);

        /// <summary>The bytes are managed memory, so there is nothing to free.</summary>
        public void Dispose() { }
    }

    /// <summary>Saved in PlayerPrefs.txt under persistentDataPath, so values last across runs.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, int> prefs;
        static string file;

        static Dictionary<string, int> Prefs
        {
            get
            {
                var path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
                if (path != file)
                {
                    file = path;
                    prefs = File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => int.Parse(p[1])) : new Dictionary<string, int>();
                }
                return prefs;
            }
        }

        public static int GetInt(string key, int defaultValue) => Prefs.TryGetValue(key, out var value) ? value : defaultValue;

        public static void SetInt(string key, int value)
        {
            Prefs[key] = value;
            File.WriteAllLines(file, prefs.Select(p => p.Key + "\t" + p.Value));
        }
    }

    /// <summary>identifier and persistentDataPath are set by the host.</summary>
    public static class Application
    {
        public static string identifier = "";
        public static string persistentDataPath = "";
        public static void Quit() => Engine.quitting = true;
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
    }

    public static class Resources
    {
        public static void UnloadUnusedAssets() { }
    }

    public class Sprite : Object { }

    public class Light : Component
    {
        public Color color;
    }

    public class SpriteRenderer : Component
    {
        public bool enabled = true;
    }

    public class Animator : Component
    {
        public void SetBool(string name, bool value) { }
    }

    public class ParticleSystem : Component
    {
        public void Play() { }
    }

    public class LineRenderer : Component
    {
        public void SetColors(Color start, Color end) { }
        public void SetPosition(int index, Vector3 position) { }
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
