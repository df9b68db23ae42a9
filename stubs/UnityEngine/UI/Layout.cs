// Stand-in of the Unity engine: the UI layout components (HorizontalLayoutGroup, ContentSizeFitter).
// Layout computes nothing: they keep the values set on them.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class HorizontalLayoutGroup : UIBehaviour
    {
        [SerializeField] private float m_Spacing;

        public float spacing { get => m_Spacing; set => m_Spacing = value; }
    }

    public class ContentSizeFitter : UIBehaviour
    {
        /// <summary>Fits the rect to its content's width; layout is not computed here.</summary>
        public virtual void SetLayoutHorizontal() { }
        /// <summary>Fits the rect to its content's height; layout is not computed here.</summary>
        public virtual void SetLayoutVertical() { }
    }
}
