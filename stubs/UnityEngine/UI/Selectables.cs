// Stand-in of the Unity engine: the UI controls (Selectable, Button, Slider, Dropdown). They
// keep their values and fire their events as Unity does when a value changes; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        /// <summary>The target graphic as an Image; like the editor, a control added without a
        /// target graphic takes the Graphic on its own object.</summary>
        public Image image
        {
            get
            {
                if (m_TargetGraphic == null && gameObject != null) m_TargetGraphic = GetComponent<Graphic>();
                return m_TargetGraphic as Image;
            }
        }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick => m_OnClick;
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value); } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value); } }
        public float value { get => m_Value; set => Set(value); }
        public SliderEvent onValueChanged => m_OnValueChanged;

        private void Set(float input)
        {
            float newValue = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_Value == newValue) return;
            m_Value = newValue;
            m_OnValueChanged.Invoke(newValue);
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;

            public OptionData(string text) { m_Text = text; }

            public string text => m_Text;
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] private int m_Value;
        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();
        [NonSerialized] private GameObject m_Blocker;

        public List<OptionData> options => m_Options;

        /// <summary>The selected option's index; a change is clamped to the options and fires onValueChanged.</summary>
        public int value
        {
            get => m_Value;
            set
            {
                if (value == m_Value || m_Options.Count == 0) return;
                m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
                m_OnValueChanged.Invoke(m_Value);
            }
        }

        public DropdownEvent onValueChanged => m_OnValueChanged;

        /// <summary>Opens the list: the blocker that closes it on an outside click is built
        /// under the root canvas.</summary>
        public void Show()
        {
            if (m_Blocker != null || !isActiveAndEnabled || !interactable) return;
            var canvases = GetComponentsInParent<Canvas>();
            if (canvases.Length == 0) return;
            m_Blocker = CreateBlocker(canvases[canvases.Length - 1]);
        }

        /// <summary>Closes the list and removes its blocker.</summary>
        public void Hide()
        {
            if (m_Blocker != null) Destroy(m_Blocker);
            m_Blocker = null;
        }

        protected virtual GameObject CreateBlocker(Canvas rootCanvas)
        {
            var blocker = new GameObject("Blocker", typeof(RectTransform));
            blocker.transform.SetParent(rootCanvas.transform, false);
            blocker.AddComponent<Button>().onClick.AddListener(Hide);
            return blocker;
        }
    }
}
