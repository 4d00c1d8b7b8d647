// Stand-ins for Unity's packages and namespaces that the game's scripts use, written for this project
// (they are not Unity's code): TextMeshPro, UI, SceneManagement, and the empty WSA and EventSystems
// namespaces that BulletMove.cs and Enemy.cs name without using.
namespace TMPro
{
    public class TMP_Text : UnityEngine.Component
    {
        public string text = "";
    }

    public class TextMeshPro : TMP_Text { }

    public class TextMeshProUGUI : TMP_Text { }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>At the next frame, every scene object gives way to the scene the host registered
        /// under this build index.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.LoadScene(sceneBuildIndex);
    }
}

namespace UnityEngine.WSA { }

namespace UnityEngine.EventSystems { }
