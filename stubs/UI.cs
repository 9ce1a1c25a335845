// Stand-in for Unity's UI (UnityEngine.UI) and TextMeshPro (TMPro): the components that src/ adds, holding what is set
// on them. Nothing is drawn; the example's `show` prints the texts. Written from the callers; not Unity's code.
using UnityEngine;

namespace UnityEngine.UI
{
    public class CanvasScaler : Component { }
    public class GraphicRaycaster : Component { }
}

namespace TMPro
{
    public class TMP_FontAsset : Object { }

    public class TextMeshProUGUI : Component
    {
        public string text;
        public float fontSize;
        public TMP_FontAsset font;
    }
}
