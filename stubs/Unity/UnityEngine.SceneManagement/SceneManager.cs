// Stand-in for Unity's SceneManager: scenes are the host's registered build steps, build index = order registered.
using System;
using UnityEngine.Events;
using UnityHost;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }
    public enum UnloadSceneOptions { None, UnloadAllEmbeddedSceneObjects }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public bool IsValid() => buildIndex >= 0;
        /// <summary>
        /// Unlike Unity's, true for any registered scene, loaded or not.
        /// </summary>
        public bool isLoaded => IsValid();
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => Player.ActiveScene;
        /// <summary>
        /// Unity searches only loaded scenes; here any registered name is valid.
        /// </summary>
        public static Scene GetSceneByName(string name) => new Scene { name = name, buildIndex = Player.SceneNames.IndexOf(name) };

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) =>
            LoadScene(Player.SceneNames[sceneBuildIndex], mode);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Player.LoadScene(sceneName, mode, null);

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            Player.LoadScene(sceneName, mode, op);
            return op;
        }

        /// <summary>
        /// Options are ignored, unlike Unity.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName, UnloadSceneOptions options = UnloadSceneOptions.None) =>
            Player.UnloadScene(sceneName);
    }
}
