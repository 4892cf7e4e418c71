/*
 * Draws snapshot values as stacked coloured bands over time into a texture, with two-pixel
 * vertical marks on top. Split turns a per-key dictionary into the band vector Render expects,
 * with a final surplus slot. Render scans the snapshots once and in order, so their times must not
 * decrease.
 */
using UnityEngine;
using SwarmKit.RunStats.Models;

namespace SwarmKit.RunStats.Services;

/// <summary>
/// Rendu en texture d'un graphe empilé des relevés au fil du temps, avec des repères verticaux en couleur.
/// </summary>
internal static class Chart
{
    /// <summary>Nombre de séries qui ont leur propre couleur ; les suivantes prennent la dernière.</summary>
    public const int Shown = 8;

    public static readonly UnityEngine.Color32[] Colors =
    {
        new(51, 184, 217, 255), new(255, 170, 60, 255), new(120, 210, 90, 255), new(230, 80, 110, 255),
        new(170, 120, 240, 255), new(250, 220, 70, 255), new(70, 140, 255, 255), new(240, 130, 200, 255),
        new(130, 140, 155, 255) // Dernière couleur pour le surplus.
    };

    public static readonly UnityEngine.Color32 TechMark = new(255, 255, 255, 150);
    public static readonly UnityEngine.Color32 GearMark = new(255, 200, 40, 220);

    public static readonly UnityEngine.Color32 GlitchMark = new(255, 60, 220, 220);

    /// <summary>Couleur associée à une série du dégradé.</summary>
    public static UnityEngine.Color ColorOf(int series) => Colors[series >= 0 && series < Shown ? series : Colors.Length - 1];

    /// <param name="bands">Une valeur par série pour chaque relevé, dans l'ordre de <paramref name="snapshots"/>.</param>
    public static Texture2D Render(System.Collections.Generic.IReadOnlyList<Snapshot> snapshots,
                                   float[][] bands,
                                   System.Collections.Generic.IReadOnlyList<(float time, UnityEngine.Color32 color)> marks,
                                   int width, int height, out float max)
    {
        max = 1f;

        // Bad input returns null with max left at 1. The pixel count is also capped at 4,194,304.
        if (snapshots.Count == 0 || bands.Length != snapshots.Count || width < 2 || height < 4 || width * height > 4_194_304)
        {
            SwarmKit.Services.SwarmKitLog.Warn($"Graphe non tracé : {snapshots.Count} relevés, {bands.Length} bandes, {width}×{height}.");
            return null;
        }

        var pixels = new UnityEngine.Color32[width * height];
        var bg = new UnityEngine.Color32(255, 255, 255, 10);
        var grid = new UnityEngine.Color32(255, 255, 255, 28);

        for (var i = 0; i < pixels.Length; i++) { pixels[i] = bg; }
        // Grid rows fall at a quarter, half and three quarters of the height, for example rows 25,
        // 50 and 75 when the height is 100.
        for (var rule = 1; rule < 4; rule++) for (var x = 0; x < width; x++) { pixels[rule * height / 4 * width + x] = grid; }

        // The largest per-snapshot total fills the full height. A floor of 1 avoids dividing by
        // zero on empty data.
        max = System.Math.Max(1f, System.Linq.Enumerable.Max(bands, b => System.Linq.Enumerable.Sum(b)));
        // The last snapshot's time maps to the right edge.
        var duration = System.Math.Max(1f, snapshots[snapshots.Count - 1].Time);
        int from = 0;

        for (var x = 0; x < width; x++)
        {
            // Avance jusqu'au dernier relevé pris au plus tard à l'instant de la colonne.
            float reference = x / (float)(width - 1) * duration;

            // from only moves forward, so each column uses the latest snapshot at or before its
            // time. Columns before the second snapshot use the first.
            while (from + 1 < snapshots.Count && snapshots[from + 1].Time <= reference) { from++; }

            var y = 0;
            float sum = 0;
            // Only series indexes 0 to Shown are stacked.
            for (var series = 0; series < bands[from].Length && series <= Shown; series++)
            {
                sum += bands[from][series];
                // Bands stack because y carries on from the previous band. For example, a running
                // sum of 30 with max 120 and height 100 paints up to row 25.
                var until = UnityEngine.Mathf.Min(height, UnityEngine.Mathf.RoundToInt(sum / max * height));
                // The last value of a vector is the surplus and always takes the grey last colour.
                var col = Colors[series < bands[from].Length - 1 ? System.Math.Min(series, Shown) : Colors.Length - 1];
                for (; y < until; y++) { pixels[y * width + x] = col; }
            }
        }

        foreach (var (time, color) in marks)
        {
            // Clamping to width−2 keeps the second pixel column at x+1 inside the row.
            var x = UnityEngine.Mathf.Clamp(UnityEngine.Mathf.RoundToInt(time / duration * (width - 1)), 0, width - 2);
            for (var y = 0; y < height; y++) { pixels[y * width + x] = pixels[y * width + x + 1] = color; }
        }

        // With HideAndDontSave the texture survives scene changes, so the caller must destroy it.
        var tex = new UnityEngine.Texture2D(width, height, UnityEngine.TextureFormat.RGBA32, false)
        {
            hideFlags = UnityEngine.HideFlags.HideAndDontSave, filterMode = UnityEngine.FilterMode.Bilinear, wrapMode = UnityEngine.TextureWrapMode.Clamp
        };

        tex.SetPixels32(pixels);
        tex.Apply();

        return tex;
    }

    /// <summary>Sépare un ensemble de valeurs en un vecteur sur <paramref name="series"/> plus une dernière case prise par les valeurs non retenues.</summary>
    public static float[] Split<T>(System.Collections.Generic.IReadOnlyDictionary<T, float> values, System.Collections.Generic.IReadOnlyList<T> series)
    {
        var vec = new float[series.Count + 1];
        float known = 0;

        // A series missing from values counts as 0.
        for (var i = 0; i < series.Count; i++) { known += vec[i] = values.TryGetValue(series[i], out var v) ? v : 0; }

        // For example, values {a:5, b:3, c:2} with series [a, b] give [5, 3, 2]. The clamp keeps
        // the surplus from going negative.
        vec[vec.Length - 1] = System.Math.Max(0f, System.Linq.Enumerable.Sum(values.Values) - known);
        return vec;
    }
}
