// Stand-in for Unity's UI and scene management: Text, Slider, and SceneManager over the scenes that
// the host registers (the old scene's objects and coroutines end at the next frame; statics stay).
namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
        public Color color = new Color(1f, 1f, 1f, 1f);
    }

    public class Slider : Component
    {
        public float value;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Runtime.pendingScene = sceneBuildIndex;

        public static void LoadScene(string sceneName) => Runtime.pendingScene = Runtime.scenes.FindIndex(scene => scene.name == sceneName);

        public static Scene GetActiveScene() => new Scene { name = Runtime.scenes[Runtime.activeScene].name };
    }
}
