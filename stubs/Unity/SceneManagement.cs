// Stand-in for UnityEngine.SceneManagement: LoadScene/LoadSceneAsync read Assets/Scenes/<name>.txt at the
// end of the frame; objects not kept are destroyed, the layout is built, and Awake/OnEnable run.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal bool done;

        public virtual bool isDone => done;
        public virtual float progress => done ? 1f : 0f;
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
        static string active = "";
        static string pending;
        static AsyncOperation pendingOperation;

        public static Scene GetActiveScene() => new Scene { name = active };

        public static void LoadScene(string sceneName)
        {
            pending = sceneName;
            pendingOperation = null;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            LoadScene(sceneName);
            pendingOperation = new AsyncOperation();
            return pendingOperation;
        }

        /// <summary>Loads the scene asked for during this frame (called at the end of the frame).</summary>
        internal static void LoadPending()
        {
            if (string.IsNullOrEmpty(pending))
            {
                return;
            }
            string name = pending;
            AsyncOperation operation = pendingOperation;
            pending = null;
            foreach (GameObject root in Engine.roots.ToList())
            {
                if (!root.keep && (root.hideFlags & HideFlags.DontSave) == 0)
                {
                    Engine.DestroyNow(root);
                }
            }
            active = name;
            string file = Path.Combine(Engine.AssetsPath, "Scenes", name + ".txt");
            // By this point the old scene's objects are already destroyed and the active name has
            // changed. Unity checks the scene first and leaves the current scene as it is when it
            // can't load.
            if (!File.Exists(file))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded: no layout " + file);
                return;
            }
            var roots = new List<GameObject>();
            Layout.Build(File.ReadAllText(file), roots);
            foreach (GameObject root in roots)
            {
                Engine.SetInScene(root);
                Engine.roots.Add(root);
            }
            foreach (GameObject root in roots)
            {
                Engine.Activated(root);
            }
            if (operation != null)
            {
                operation.done = true;
            }
            Debug.Log("[scene] " + name);
        }
    }
}
