/*
 * Builds the mods' UI objects: the canvas that every window hangs under, made once and kept across
 * scenes, child objects laid out by a RectTransform, text labels and flat backgrounds.
 */
using Il2CppTMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SwarmKit.UI.Services;

internal static class UiBuilder
{
    private static GameObject? _canvas;

    public static GameObject Canvas
    {
        get
        {
            if (_canvas != null) return _canvas;
            _canvas = new GameObject("SwarmKit.Canvas");
            _canvas.AddComponent<UnityEngine.Canvas>();
            UnityEngine.Object.DontDestroyOnLoad(_canvas);
            return _canvas;
        }
    }

    public static GameObject CreateChild(Transform parent, string name)
    {
        var child = new GameObject(name, typeof(RectTransform));
        child.transform.SetParent(parent, false);
        return child;
    }

    public static TextMeshProUGUI AddLabel(Transform parent, string name, string text, Color color,
                                           float fontSize = GameStyle.FontSize,
                                           TextAlignmentOptions textAlignment = TextAlignmentOptions.Left)
    {
        var label = CreateChild(parent, name).AddComponent<TextMeshProUGUI>();
        label.text = text;
        label.color = color;
        label.fontSize = fontSize;
        label.alignment = textAlignment;
        // Texts never catch the clicks meant for the buttons under them.
        label.raycastTarget = false;
        return label;
    }

    public static Image AddBackground(GameObject target, Color color)
    {
        var image = target.AddComponent<Image>();
        image.color = color;
        return image;
    }
}
