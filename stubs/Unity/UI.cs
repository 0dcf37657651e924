// Stand-in for Unity's UI (UnityEngine.UI): widgets keep their state and raise their events; there is no
// drawing. Button, Toggle and Dropdown are pointer-click handlers as in Unity; a ToggleGroup keeps one
// toggle on; an open Dropdown builds its "Dropdown List" child (ScrollRect, Viewport/Content with the
// inactive item template first) as Unity does.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        public virtual bool IsActive() => isActiveAndEnabled;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        [SerializeField]
        private Color m_Color = Color.white;

        public virtual Color color
        {
            get => m_Color;
            set => m_Color = value;
        }
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        [SerializeField]
        private string m_Text = "";

        public virtual string text
        {
            get => m_Text;
            set => m_Text = value ?? "";
        }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField]
        private Sprite m_Sprite;
        [SerializeField]
        private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = Mathf.Clamp(value, 0f, 1f);
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField]
        private Texture2D m_Texture;

        public Texture2D texture
        {
            get => m_Texture;
            set => m_Texture = value;
        }
    }

    public class Selectable : UIBehaviour
    {
        protected enum SelectionState
        {
            Normal,
            Highlighted,
            Pressed,
            Selected,
            Disabled
        }

        [SerializeField]
        private bool m_Interactable = true;

        public bool interactable
        {
            get => m_Interactable;
            set
            {
                m_Interactable = value;
                DoStateTransition(value ? SelectionState.Normal : SelectionState.Disabled, false);
            }
        }

        public virtual bool IsInteractable() => m_Interactable;

        protected virtual void DoStateTransition(SelectionState state, bool instant)
        {
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField]
        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get => m_OnClick;
            set => m_OnClick = value;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // The event data is ignored, so any pointer button clicks; Unity's Button, Toggle and
            // Dropdown react only to the left button.
            if (IsActive() && IsInteractable())
            {
                m_OnClick.Invoke();
            }
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField]
        private bool m_AllowSwitchOff;

        public bool allowSwitchOff
        {
            get => m_AllowSwitchOff;
            set => m_AllowSwitchOff = value;
        }

        /// <summary>
        /// Group members are found by searching the group's own root, inactive objects included.
        /// Unity keeps a list of toggles registered with the group, so a toggle under another root
        /// is switched off there but not here.
        /// </summary>
        internal IEnumerable<Toggle> Toggles => transform.root.gameObject.GetComponentsInChildren<Toggle>(true);

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle other in Toggles.Where(t => t != toggle && t.group == this && t.isOn).ToList())
            {
                other.isOn = false;
            }
        }

        public bool AnyTogglesOn() => Toggles.Any(t => t.group == this && t.isOn);
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField]
        private bool m_IsOn;
        [SerializeField]
        private ToggleGroup m_Group;
        [SerializeField]
        private ToggleEvent m_OnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                m_Group = value;
                if (m_IsOn && value != null && IsActive())
                {
                    value.NotifyToggleOn(this);
                }
            }
        }

        /// <summary>In an active group that may not switch off, the only toggle on stays on, as in Unity.</summary>
        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value)
                {
                    return;
                }
                bool groupActive = m_Group != null && m_Group.isActiveAndEnabled && IsActive();
                m_IsOn = value;
                if (!value && groupActive && !m_Group.allowSwitchOff && !m_Group.AnyTogglesOn())
                {
                    m_IsOn = true;
                    return;
                }
                if (value && groupActive)
                {
                    m_Group.NotifyToggleOn(this);
                }
                m_OnValueChanged.Invoke(m_IsOn);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
            {
                isOn = !isOn;
            }
        }
    }

    public class InputField : Selectable
    {
        [SerializeField]
        private string m_Text = "";

        public string text
        {
            get => m_Text;
            // Setting the text raises no event; Unity's InputField raises onValueChanged when the
            // text changes.
            set => m_Text = value ?? "";
        }
    }

    public class Slider : Selectable
    {
        [SerializeField]
        private float m_Value;

        public float value
        {
            get => m_Value;
            // The range is fixed at 0 to 1 and no event is raised. Unity's Slider clamps to its
            // minValue and maxValue and invokes onValueChanged.
            set => m_Value = Mathf.Clamp(value, 0f, 1f);
        }
    }

    public class ScrollRect : UIBehaviour
    {
        [SerializeField]
        private RectTransform m_Content;
        [SerializeField]
        private bool m_Horizontal = true;
        [SerializeField]
        private bool m_Vertical = true;

        public RectTransform content
        {
            get => m_Content;
            set => m_Content = value;
        }

        public bool horizontal
        {
            get => m_Horizontal;
            set => m_Horizontal = value;
        }

        public bool vertical
        {
            get => m_Vertical;
            set => m_Vertical = value;
        }
    }

    public class Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField]
            private string m_Text;

            public OptionData()
            {
            }

            public OptionData(string text)
            {
                m_Text = text;
            }

            public string text
            {
                get => m_Text;
                set => m_Text = value;
            }
        }

        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField]
        private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField]
        private int m_Value;
        [SerializeField]
        private DropdownEvent m_OnValueChanged = new DropdownEvent();
        private GameObject list;

        public List<OptionData> options
        {
            get => m_Options;
            set => m_Options = value;
        }

        public DropdownEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public int value
        {
            get => m_Value;
            set
            {
                int v = Mathf.Clamp(value, 0, Math.Max(0, m_Options.Count - 1));
                if (v == m_Value)
                {
                    return;
                }
                m_Value = v;
                RefreshShownValue();
                m_OnValueChanged.Invoke(m_Value);
            }
        }

        public void RefreshShownValue()
        {
            // The caption is found as a child named "Label" on each call; Unity writes to the Text
            // assigned to the dropdown's captionText field, whatever its name.
            Text label = transform.Find("Label")?.GetComponent<Text>();
            if (label != null)
            {
                label.text = m_Options.Count > m_Value ? m_Options[m_Value].text : "";
            }
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        public void AddOptions(List<string> options) => AddOptions(options.Select(o => new OptionData(o)).ToList());

        public void AddOptions(List<OptionData> options)
        {
            m_Options.AddRange(options);
            RefreshShownValue();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
            {
                Show();
            }
        }

        /// <summary>Builds the open list: Dropdown List / Viewport / Content with the template, then one item per option.</summary>
        public void Show()
        {
            if (list != null)
            {
                return;
            }
            // Fresh objects are built here rather than copied from a template child. Unity also
            // places a blocker behind the list, and it shows nothing when the dropdown has no
            // template.
            list = new GameObject("Dropdown List", true, true);
            list.transform.SetParent(transform, false);
            ScrollRect scroll = list.AddComponent<ScrollRect>();
            var viewport = new GameObject("Viewport", true, true);
            viewport.transform.SetParent(list.transform, false);
            var content = new GameObject("Content", true, true);
            content.transform.SetParent(viewport.transform, false);
            scroll.content = (RectTransform)content.transform;
            for (int i = -1; i < m_Options.Count; i++)
            {
                int index = i;
                var item = new GameObject(i < 0 ? "Item" : "Item " + i + ": " + m_Options[i].text, true, true);
                item.transform.SetParent(content.transform, false);
                item.SetActive(i >= 0);
                var label = new GameObject("Item Label", true, true);
                label.transform.SetParent(item.transform, false);
                label.AddComponent<Text>().text = i < 0 ? "" : m_Options[i].text;
                Toggle toggle = item.AddComponent<Toggle>();
                toggle.isOn = i == m_Value;
                toggle.onValueChanged.AddListener(on =>
                {
                    value = index;
                    Hide();
                });
            }
        }

        public void Hide()
        {
            if (list != null)
            {
                Destroy(list);
                list = null;
            }
        }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }


    public static class LayoutRebuilder
    {
        /// <summary>Nothing is drawn, so there is no layout to rebuild.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
