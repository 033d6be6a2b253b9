// Stands in for FalcoEngine's UI: UIElement, Button, Text, TextInput. Shown/hidden elements and set texts are
// printed; a Button is clicked from the terminal (Tab picks it, the left mouse key clicks) or by Host.Click.
namespace FalcoEngine
{
    public delegate void UIMouseEvent(UIElement sender, int button, Vector2 cursorPos);

    public class UIElement : Component
    {
        public event UIMouseEvent onMouseUp;

        internal bool clickable => enabled && gameObject.activeInHierarchy;

        internal void MouseUp(int button)
        {
            onMouseUp?.Invoke(this, button, new Vector2(0, 0));
        }
    }

    public class Button : UIElement
    {
    }

    public class Text : UIElement
    {
        string value = "";

        public string text
        {
            get => value;
            set
            {
                if (this.value != value)
                {
                    this.value = value;
                    Host.Print("[text] " + gameObject.name + ": " + value);
                }
            }
        }
    }

    /// <summary>Typed characters go into the first shown TextInput.</summary>
    public class TextInput : UIElement
    {
        public string text { get; set; } = "";
    }
}
