// Stand-in for UnityEngine.UI's Selectable, Button, Toggle, ToggleGroup and Scrollbar (Unity UI), plain: their state
// and events; the host "taps" with onClick.Invoke() or sets Toggle.isOn.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool m_IsOn;

        public ToggleEvent onValueChanged = new ToggleEvent();
        public ToggleGroup group;

        /// <summary>Setting a new value raises onValueChanged with it; turning on first turns the group's others off.</summary>
        public bool isOn
        {
            get
            {
                return m_IsOn;
            }
            set
            {
                if (m_IsOn != value)
                {
                    m_IsOn = value;
                    if (value && group != null)
                        group.NotifyToggleOn(this);
                    onValueChanged.Invoke(value);
                }
            }
        }
    }

    /// <summary>Toggles whose group it is: one on turns the others off.</summary>
    public class ToggleGroup : UIBehaviour
    {
        public void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle other in FindObjectsOfType<Toggle>())
            {
                if (other.group == this && other != toggle)
                    other.isOn = false;
            }
        }
    }

    public class Scrollbar : Selectable
    {
        private float m_Value;

        /// <summary>The handle position, clamped to 0..1 (0 = bottom or left).</summary>
        public float value { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
    }
}
