/*
 * A look taken from the game: its sprite, found by name among the loaded ones and drawn sliced.
 * Where the game has no such sprite, the image gets the fallback colour instead.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SwarmKit.UI.Services;

internal sealed record UiSkin(string Sprite, Color Fallback)
{
    public static readonly UiSkin Window = new("Window", new Color(0.09f, 0.11f, 0.16f, 0.96f));

    public static void Apply(Image image, UiSkin skin)
    {
        var sprite = Resources.FindObjectsOfTypeAll<UnityEngine.Sprite>().FirstOrDefault(s => s.name == skin.Sprite);
        if (sprite == null)
        {
            image.color = skin.Fallback;
            return;
        }
        image.sprite = sprite;
        image.type = Image.Type.Sliced;
    }
}
