// Plain stand-in for the Unity engine: the UI text input field.
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>A text input: a new text invokes onValueChanged; Alphanumeric keeps only ASCII letters and digits.</summary>
    public class InputField : Selectable
    {
        public enum ContentType
        {
            Standard,
            Alphanumeric
        }

        [System.Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        string m_Text = "";

        public ContentType contentType { get; set; }

        /// <summary>The Text that shows what is typed.</summary>
        public Text textComponent { get; set; }

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? "";
                if (contentType == ContentType.Alphanumeric)
                {
                    v = new string(v.Where(c => c < 128 && char.IsLetterOrDigit(c)).ToArray());
                }
                if (v != m_Text)
                {
                    m_Text = v;
                    onValueChanged.Invoke(v);
                }
            }
        }
    }
}
