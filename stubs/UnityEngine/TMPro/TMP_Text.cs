// Stand-in for TMPro.TMP_Text (TextMeshPro package): a text label with text and SetText; text set
// on an active object is printed (see UnityEngine.UI.Graphic). It is not abstract here, so a scene
// builder (or RequireComponent) can add it directly.
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        private string m_Text = "";

        public string text
        {
            get => m_Text;
            set
            {
                m_Text = value ?? "";
                Show(this, m_Text);
            }
        }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }
    }
}
