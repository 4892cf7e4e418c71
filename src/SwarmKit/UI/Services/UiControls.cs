/*
 * The mods' controls: labelled buttons, a close button that Escape also closes, a selector that
 * steps through values, a scrolling list of rows, and the clearing of that list.
 */
using Il2CppTMPro;
using SwarmKit.Services;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SwarmKit.UI.Services;

internal static class UiControls
{
    private const float SideButton = 40f;

    public static GameObject Button(Transform parent, string label, Action onClick, float height = 32f)
    {
        var button = Row(parent, label, height);
        UiBuilder.AddBackground(button, new Color(1f, 1f, 1f, 0.12f));
        button.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(new UnityAction(onClick));
        Place(UiBuilder.AddLabel(button.transform, "Label", label, GameStyle.Text,
            textAlignment: TextAlignmentOptions.Center).rectTransform, 0f, 1f, 0f, 0f);
        return button;
    }

    /// <summary>
    /// The tick is to be called every frame while the window is open, so that Escape closes it as
    /// the button does.
    /// </summary>
    public static (GameObject, Action) CloseButton(Transform parent, Action onClose) =>
        (Button(parent, "X", onClose), () => { if (Input.GetKeyDown(KeyCode.Escape)) onClose(); });

    /// <summary>
    /// The value's label sits between a previous and a next button; the refresh that is returned
    /// writes it again from label.
    /// </summary>
    public static Action Selector(Transform parent, Func<string> label, Action previous, Action next)
    {
        var value = UiBuilder.AddLabel(parent, "Value", label(), GameStyle.Text, textAlignment: TextAlignmentOptions.Center);
        Place(value.rectTransform, 0f, 1f, SideButton, -SideButton);
        Place(Button(parent, "<", previous).GetComponent<RectTransform>(), 0f, 0f, 0f, SideButton);
        Place(Button(parent, ">", next).GetComponent<RectTransform>(), 1f, 1f, -SideButton, 0f);
        return () => value.text = label();
    }

    /// <summary>
    /// Fills the parent with a clipped, scrolling view and gives the content that rows stack in,
    /// top down, each at its preferred height.
    /// </summary>
    public static Transform ScrollView(Transform parent, string name)
    {
        var view = UiBuilder.CreateChild(parent, name);
        Place(view.GetComponent<RectTransform>(), 0f, 1f, 0f, 0f);
        // A clear background lets the view catch the wheel and drags.
        UiBuilder.AddBackground(view, new Color(0f, 0f, 0f, 0f));
        view.AddComponent<RectMask2D>();
        var content = UiBuilder.CreateChild(view.transform, "Content");
        var rect = content.GetComponent<RectTransform>();
        rect.anchorMin = new Vector2(0f, 1f);
        rect.anchorMax = Vector2.one;
        rect.pivot = new Vector2(0.5f, 1f);
        var layout = content.AddComponent<VerticalLayoutGroup>();
        layout.spacing = 4f;
        layout.childForceExpandHeight = false;
        content.AddComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        var scroll = view.AddComponent<ScrollRect>();
        scroll.content = rect;
        scroll.horizontal = false;
        return content.transform;
    }

    public static GameObject Row(Transform list, string name, float height)
    {
        var row = UiBuilder.CreateChild(list, name);
        row.AddComponent<LayoutElement>().preferredHeight = height;
        return row;
    }

    public static void Clear(Transform list)
    {
        // From the end, since each destroyed row leaves the list.
        for (var i = list.childCount - 1; i >= 0; i--) list.GetChild(i).gameObject.SafeDestroy();
    }

    /// <summary>
    /// Spans the parent's width from one anchor to the other, with its height, less the offsets.
    /// </summary>
    private static void Place(RectTransform rect, float from, float to, float left, float right)
    {
        rect.anchorMin = new Vector2(from, 0f);
        rect.anchorMax = new Vector2(to, 1f);
        rect.offsetMin = new Vector2(left, 0f);
        rect.offsetMax = new Vector2(right, 0f);
    }
}
