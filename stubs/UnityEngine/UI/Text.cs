// Stand-in for UnityEngine.UI.Text (Unity UI package): a text label; text set on an active object
// is printed (see Graphic).
namespace UnityEngine.UI
{
    public class Text : Graphic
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
    }
}
