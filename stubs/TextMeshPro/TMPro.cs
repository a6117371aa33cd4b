// Stand-in for TextMeshPro (TMPro, TMPro.Examples): text components that hold their text and colour.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        [SerializeField] private string m_text = "";

        public virtual string text { get => m_text; set => m_text = value ?? ""; }
    }

    /// <summary>UI text (on a canvas).</summary>
    public class TextMeshProUGUI : TMP_Text { }

    /// <summary>Text in the world (on a sprite layer).</summary>
    public class TextMeshPro : TMP_Text { }
}

namespace TMPro.Examples
{
    public class VertexJitter : MonoBehaviour { }

    public class VertexColorCycler : MonoBehaviour { }
}
