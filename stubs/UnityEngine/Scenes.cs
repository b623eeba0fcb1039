// Stand-in for the Unity engine (UnityEngine), not Unity itself: scene loading, the UI parts and the
// assertion namespace, with only the members that src/ and Player/ use. The host registers each
// scene in build order with the code that builds it, as Unity's scene files would.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
        public string name;
        public GameObject[] GetRootGameObjects() => GameObject.all.Where(g => g.transform.parent is null).ToArray();
    }

    public static class SceneManager
    {
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static int active = -1, pending = -1;
        internal static bool loading;

        public static void Register(string name, Action build) => scenes.Add((name, build));

        /// <summary>Takes effect between this frame and the next.</summary>
        public static void LoadScene(string sceneName) => pending = scenes.FindIndex(s => s.name == sceneName);
        public static void LoadScene(int sceneBuildIndex) => pending = sceneBuildIndex;

        public static Scene GetActiveScene() => new Scene { buildIndex = active, name = active < 0 ? "" : scenes[active].name };

        /// <summary>Destroys every object not kept by DontDestroyOnLoad, builds the scene, then wakes it.</summary>
        internal static void LoadPending()
        {
            if (pending < 0)
                return;
            foreach (var g in GameObject.all.Where(g => g.transform.parent is null && !g.kept).ToList())
                Object.Destroy(g);
            active = pending;
            pending = -1;
            loading = true;
            scenes[active].build();
            loading = false;
            foreach (var g in GameObject.all.Where(g => g.transform.parent is null).ToList())
                g.Wake();
        }

        internal static void Clear()
        {
            scenes.Clear();
            active = pending = -1;
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Button : Component
    {
        public bool interactable = true;
    }
}

namespace UnityEngine.Assertions
{
    public static class Assert { }
}
