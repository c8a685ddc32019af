// Stand-in for Unity's scene manager (UnityEngine.SceneManagement): scenes are registered by name as code
// that builds them, and a load happens at the end of the frame (see Engine.Frame).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string active = "", pending;

        public static void AddScene(string name, Action build) => scenes[name] = build;
        public static void LoadScene(string sceneName) => pending = sceneName;
        public static Scene GetActiveScene() => new Scene { name = active };
    }
}
