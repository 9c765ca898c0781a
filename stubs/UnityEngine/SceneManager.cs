// Stand-in for Unity's scene management (UnityEngine.SceneManagement) and Application
// (UnityEngine). The host registers scenes in build order, each with a builder that makes its
// objects; a load replaces every object at the end of the frame. Quit sets a flag the host reads.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    public static class SceneManager
    {
        private static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        private static Scene active = new Scene { buildIndex = -1 };
        private static int? pending;

        internal static void Reset()
        {
            scenes.Clear();
            active = new Scene { buildIndex = -1 };
            pending = null;
        }

        // Host: the next scene in build order.
        public static void AddScene(string name, Action build)
        {
            scenes.Add((name, build));
        }

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName)
        {
            int index = scenes.FindIndex(s => s.name == sceneName);
            if (index < 0)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            pending = index;
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= scenes.Count)
            {
                Debug.LogError("Scene with build index: " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings");
                return;
            }
            pending = sceneBuildIndex;
        }

        // Host and frame loop: carries out a requested load.
        public static void LoadPending()
        {
            if (pending.HasValue)
            {
                int index = pending.Value;
                pending = null;
                active = new Scene { name = scenes[index].name, buildIndex = index };
                Engine.Load(scenes[index].build);
            }
        }
    }
}

namespace UnityEngine
{
    public static class Application
    {
        // Host: set once the game has asked to quit.
        public static bool quitRequested { get; internal set; }

        public static void Quit()
        {
            quitRequested = true;
        }
    }
}
