// Stand-in for Unity's UI (UnityEngine.UI) and TextMeshPro (TMPro), a plain replacement: the fields
// that the game's scripts set and read.
namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1, 1);
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Component
    {
        public string text;
    }
}
