// Stand-in for Unity's UnityEngine.SceneManagement (no engine here): a load happens at the end of Engine.Frame.
namespace UnityEngine.SceneManagement;

public struct Scene
{
    public string name { get; internal set; }
}

public static class SceneManager
{
    public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;

    public static Scene GetActiveScene() => new Scene { name = Engine.sceneName };
}
