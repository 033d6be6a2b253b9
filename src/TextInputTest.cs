/*
 * Mirrors the text input into a label and uppercases the input on Return.
 */
using FalcoEngine;

public class TextInputTest : MonoBehaviour
{
    public TextInput textInput;
    public Text text;

    void Start()
    {

    }

    void Update()
    {
        // The label is copied before uppercasing, so it shows the change one frame later.
        text.text = textInput.text;
        if (Input.GetKeyDown(ScanCode.Return))
        {
            textInput.text = textInput.text.ToUpper();
        }
    }
}
