// Stand-in for UnityEngine.SceneManagement: a scene is the layout res/Scenes/<name>.layout (plain stand-in of the Unity engine).
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        static Scene s_Active;

        public static Scene GetActiveScene()
        {
            return s_Active;
        }

        /// <summary>Unloads the scene's objects (but those kept by DontDestroyOnLoad) and builds the new scene's layout.</summary>
        public static void LoadScene(string sceneName)
        {
            Engine.UnloadScene();
            s_Active = new Scene { name = sceneName };
            string file = Resources.FilePath("Scenes/" + sceneName, ".layout");
            if (file == null)
                throw new FileNotFoundException("No scene layout res/Scenes/" + sceneName + ".layout");
            List<GameObject> roots = Layout.Build(File.ReadAllText(file), "Scenes/" + sceneName);
            Engine.MarkInScene(roots.ToArray());
        }
    }
}
