/*
 * The text colours and size that the mods' windows share.
 */
using UnityEngine;

namespace SwarmKit.UI.Services;

internal static class GameStyle
{
    public const float FontSize = 22f;

    public static readonly Color Text = new(0.93f, 0.95f, 0.98f);
    public static readonly Color TextMuted = new(0.6f, 0.65f, 0.73f);
    public static readonly Color Accent = new(0.2f, 0.72f, 0.85f);
}
