// The host's side of the Unity engine stand-in: what the start (and the tests) use to play Unity's part:
// register scenes and prefabs, load a scene, run a frame, feed the frame's input.
using System;
using System.IO;

namespace UnityEngine
{
    public static class EngineHost
    {
        static string projectPath, persistentDataPath;

        // The folder holding Assets/; by default the nearest one at or above the working directory.
        public static string ProjectPath
        {
            get
            {
                if (projectPath != null) return projectPath;
                for (var d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
                    if (Directory.Exists(Path.Combine(d.FullName, "Assets"))) return projectPath = d.FullName;
                return projectPath = Directory.GetCurrentDirectory();
            }
            set => projectPath = value;
        }

        // What Application.persistentDataPath returns; the PlayerPrefs file lives there.
        public static string PersistentDataPath
        {
            get
            {
                if (persistentDataPath == null) PersistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin-data");
                return persistentDataPath;
            }
            set { Directory.CreateDirectory(value); persistentDataPath = value; PlayerPrefs.Reload(); }
        }

        public static bool QuitRequested;

        public static void RegisterScene(int index, string name, Action build) => Engine.scenes[index] = (name, build);

        // The root (built inactive) becomes an asset: out of the scene, never awoken, updated or found; active as a prefab.
        public static void RegisterPrefab(string path, GameObject root)
        {
            if (root.transform.parent != null) root.transform.SetParent(null, true);
            Engine.roots.Remove(root);
            root.asset = true;
            root.active = true;
            Resources.prefabs[path.Replace('\\', '/').Trim('/')] = root;
        }

        public static void LoadScene(int index) => Engine.LoadScene(index);

        public static void Frame() => Engine.Frame();

        public static void SetPointer(Vector3 screenPosition, bool held) { Input.pendingPosition = screenPosition; Input.pendingHeld = held; }
        public static void PressKey(KeyCode key) => Input.pendingKeys.Add(key);
        public static void SetScroll(float delta) => Input.pendingScroll = delta;

        public static GameObject[] SceneRoots() => Engine.roots.ToArray();

        // Destroys every scene object at once (kept ones too), clears timers, time and input, reloads PlayerPrefs.
        public static void Reset()
        {
            foreach (GameObject g in Engine.roots.ToArray()) Engine.DestroyNow(g);
            Engine.FlushDestroy();
            Engine.routines.Clear();
            Engine.invokes.Clear();
            Engine.pendingScene = -1;
            Engine.frame = 0;
            Time.time = 0; Time.deltaTime = 0; Time.timeScale = 1f;
            Input.pendingPosition = Input.position = Vector3.zero;
            Input.pendingHeld = Input.held = false;
            Input.pendingScroll = Input.scroll = 0;
            Input.pendingKeys.Clear(); Input.keys.Clear();
            QuitRequested = false;
            PlayerPrefs.Reload();
        }
    }
}
