// Stand-in for UnityEngine.SceneManagement (Unity engine): scenes that the host registers by
// build index, loaded at the end of the frame.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        internal static readonly List<Action> builders = new List<Action>();
        internal static int activeScene = -1;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static int sceneCountInBuildSettings => builders.Count;

        // The host's side: the scene with the next build index, built by the given action.
        public static void AddScene(Action build) => builders.Add(build);

        public static Scene GetActiveScene() => new Scene { buildIndex = activeScene };

        public static void LoadScene(int sceneBuildIndex) => Engine.pendingScene = sceneBuildIndex;

        internal static void RaiseSceneLoaded(int index) => sceneLoaded?.Invoke(new Scene { buildIndex = index }, LoadSceneMode.Single);

        internal static void ClearSceneLoaded() => sceneLoaded = null;
    }
}
