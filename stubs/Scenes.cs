// Stand-in for Unity's scene management: scenes in build order (registered by the host), LoadScene between this
// frame and the next, LoadSceneAsync with its AsyncOperation, and the sceneLoaded event.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal int scene;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; }
        public int buildIndex { get; }
        internal Scene(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
    }

    public static class SceneManager
    {
        static readonly List<(string name, Action build)> _scenes = new List<(string, Action)>();
        static Scene _active = new Scene("", -1);
        static int _pending = -1;
        static AsyncOperation _async;
        internal static readonly Scene dontDestroyScene = new Scene("DontDestroyOnLoad", -1);

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static void Register(string name, Action build) => _scenes.Add((name, build));

        internal static int IndexOf(string name)
        {
            int i = _scenes.FindIndex(s => s.name == name);
            if (i < 0) Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
            return i;
        }

        public static Scene GetActiveScene() => _active;
        /// <summary>
        /// An index outside the registered scenes is dropped here without any message, because Load
        /// returns early, whereas Unity logs an error for a build index not in the build settings.
        /// </summary>
        public static void LoadScene(int buildIndex) => _pending = buildIndex;
        public static void LoadScene(string name) => _pending = IndexOf(name);

        /// <summary>
        /// An unregistered name still returns an operation here, with scene -1, that Tick never
        /// completes; Unity logs the error and returns null instead.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string name)
        {
            _async = new AsyncOperation { scene = IndexOf(name) };
            return _async;
        }

        // After each frame: a requested load happens; an async one reports 0.9 once loaded and switches when allowed.
        internal static void Tick()
        {
            if (_pending >= 0) { int i = _pending; _pending = -1; Load(i); }
            if (_async == null || _async.scene < 0) return;
            if (_async.progress < 0.9f) { _async.progress = 0.9f; return; }
            if (!_async.allowSceneActivation) return;
            var op = _async;
            _async = null;
            Load(op.scene);
            op.progress = 1f;
            op.isDone = true;
        }

        // Destroys all that DontDestroyOnLoad did not keep, builds the scene, then Awake/OnEnable, then sceneLoaded.
        internal static void Load(int index)
        {
            if (index < 0 || index >= _scenes.Count) return;
            foreach (var go in Engine.objects.Where(g => g.transform.parent == null && !g.dontDestroy).ToList()) Engine.DestroyNow(go);
            _active = new Scene(_scenes[index].name, index);
            Engine.deferring = true;
            try { _scenes[index].build(); }
            finally { Engine.deferring = false; }
            Engine.AwakeBuilt();
            sceneLoaded?.Invoke(_active, LoadSceneMode.Single);
        }

        internal static void Reset()
        {
            _scenes.Clear();
            _active = new Scene("", -1);
            _pending = -1;
            _async = null;
            sceneLoaded = null;
        }
    }
}
