// Stand-in for TMPro (TextMeshPro package): a UI text and a dropdown.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : Graphic
    {
        [SerializeField]
        string m_text = "";

        public string text
        {
            get => m_text;
            set => m_text = value;
        }
    }

    public class TMP_Dropdown : Selectable
    {
        [System.Serializable]
        public class OptionData
        {
            public string text;

            public OptionData(string text)
            {
                this.text = text;
            }
        }

        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField]
        int m_Value;
        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();

        public int value
        {
            get => m_Value;
            set
            {
                // Unlike TMP_Dropdown, this setter neither clamps value to the options' range nor
                // refreshes the shown caption.
                if (value == m_Value) return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}
