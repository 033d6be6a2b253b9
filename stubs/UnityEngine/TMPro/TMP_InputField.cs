// Stand-in for TMPro.TMP_InputField (TextMeshPro package): an editable text field. Setting a new
// text prints it when the object is active and runs the onValueChanged listeners (a scene builder
// adds them).
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        private string m_Text = "";

        public string text
        {
            get => m_Text;
            set
            {
                value ??= "";
                if (m_Text == value)
                {
                    return;
                }

                m_Text = value;
                Graphic.Show(this, m_Text);
                onValueChanged.Invoke(m_Text);
            }
        }

        public UnityEvent<string> onValueChanged { get; } = new UnityEvent<string>();
    }
}
