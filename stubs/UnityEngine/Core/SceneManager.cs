// Stand-in for UnityEngine.SceneManagement: a scene is the layout res/Scenes/<name>.layout (plain stand-in of the Unity engine).
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;

        public bool IsValid()
        {
            return name != null;
        }
    }

    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        static Scene s_Active;

        public static Scene GetActiveScene()
        {
            return s_Active;
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        /// <summary>Unloads the scene's objects (but those kept by DontDestroyOnLoad) and builds the new scene's layout.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                Engine.UnloadScene();
            s_Active = new Scene { name = sceneName };
            string file = Resources.FilePath("Scenes/" + sceneName, ".layout");
            if (file == null)
                throw new FileNotFoundException("No scene layout res/Scenes/" + sceneName + ".layout");
            List<GameObject> roots = Layout.Build(File.ReadAllText(file), "Scenes/" + sceneName);
            Engine.MarkInScene(roots.ToArray());
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            LoadScene(sceneName);
            return new AsyncOperation { isDone = true, progress = 1f };
        }
    }
}
