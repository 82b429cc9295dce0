// Stand-in for UnityEngine.SceneManagement: scenes are built by the host, which registers a builder
// per build index. LoadScene destroys the open scene's objects (not those marked DontDestroyOnLoad)
// at the end of the frame and builds the new one; an index the host has not registered is logged.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
        public string name { get; internal set; }

        /// <summary>The open scene's root objects (not those kept across loads).</summary>
        public GameObject[] GetRootGameObjects() => PlayerLoop.Roots().Where(g => !g.dontDestroyOnLoad).ToArray();
    }

    public static class SceneManager
    {
        static readonly Dictionary<int, KeyValuePair<string, Action>> registry = new Dictionary<int, KeyValuePair<string, Action>>();
        static Scene active = new Scene { buildIndex = -1, name = string.Empty };
        static int? pending;

        /// <summary>Host API: the builder makes the scene's root objects.</summary>
        public static void Register(int buildIndex, string name, Action build) => registry[buildIndex] = new KeyValuePair<string, Action>(name, build);

        public static Scene GetActiveScene() => active;

        public static void LoadScene(int sceneBuildIndex)
        {
            if (!registry.ContainsKey(sceneBuildIndex))
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " is not registered in this host; the scene stays.");
                return;
            }
            pending = sceneBuildIndex;
        }

        internal static void ProcessPendingLoad()
        {
            if (pending == null) return;
            int index = pending.Value;
            pending = null;
            foreach (GameObject root in PlayerLoop.Roots())
            {
                if (!root.dontDestroyOnLoad) PlayerLoop.DestroyNow(root);
            }
            Open(index);
        }

        /// <summary>Host API: builds the scene now (the start of the program).</summary>
        public static void Open(int index)
        {
            active = new Scene { buildIndex = index, name = registry[index].Key };
            PlayerLoop.Build(registry[index].Value);
        }

        internal static void Reset()
        {
            active = new Scene { buildIndex = -1, name = string.Empty };
            pending = null;
        }
    }
}
