// Stand-in for Unity UI (UnityEngine.UI) and UnityEngine.Events: Graphic, Image, Selectable, Button with its onClick UnityEvent — plain data holders.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    /// <summary>Runtime listeners only (they are not copied by Instantiate).</summary>
    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { if (call != null) listeners.Add(call); }

        /// <summary>Calls the listeners registered when it starts, in order.</summary>
        public void Invoke()
        {
            foreach (var call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        private Material material;

        /// <summary>
        /// Setting the colour only stores it in this stub; Unity's Graphic also marks its vertices
        /// dirty so it is redrawn.
        /// </summary>
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public RectTransform rectTransform => transform as RectTransform;
        public virtual Material materialForRendering => material ??= new Material { name = "Default UI Material" };

        internal override void OnAttached() => gameObject.UseRectTransform();
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class Selectable : Behaviour
    {
        [SerializeField] private bool m_Interactable = true;
        /// <summary>
        /// Setting this only stores the flag in this stub; Unity's Selectable also updates its
        /// visual state and may deselect itself.
        /// </summary>
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        internal override void OnAttached() => gameObject.UseRectTransform();
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        /// <summary>The host "clicks" with onClick.Invoke().</summary>
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
    }
}
