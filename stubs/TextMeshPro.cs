/*
 * Stand-in for TextMeshPro as the game carries it: a UI text that holds its text, size, style and
 * alignment. Nothing is drawn.
 */
namespace Il2CppTMPro;

public sealed class TextMeshProUGUI : UnityEngine.UI.Graphic
{
    public string text = "";
    public float fontSize;
    public FontStyles fontStyle;
    public TextAlignmentOptions alignment;
}

public enum TextAlignmentOptions { Left, Center, Right }

[Flags]
public enum FontStyles { Normal = 0, Bold = 1 }
