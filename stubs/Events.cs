// Stand-in for the Unity engine (not Unity's code): UnityEngine.Events and UnityEngine.SceneManagement.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        // A listener on a destroyed object is skipped, as Unity's events do.
        protected static bool Live(Delegate listener) => listener.Target is not Object o || o;
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.RemoveAll(l => l == call);

        public void Invoke()
        {
            foreach (var l in listeners.ToArray())
                if (Live(l)) l();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.RemoveAll(l => l == call);

        public void Invoke(T0 arg0)
        {
            foreach (var l in listeners.ToArray())
                if (Live(l)) l(arg0);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> builders = new();
        internal static Scene active;

        /// <summary>Host side: the code that builds the named scene, as Unity's scene file would.</summary>
        public static void Register(string sceneName, Action build) => builders[sceneName] = build;

        /// <summary>The scene is rebuilt at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => Host.pendingScene = sceneName;

        public static Scene GetActiveScene() => active;
    }
}
