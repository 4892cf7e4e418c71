/*
 * Builds and drives a full-screen overlay that ranks per-ability, per-item and per-enemy
 * statistics for the current run, with an optional stacked chart over time. Ensure builds the
 * canvas once: a toggle button that is always visible and a dim window that starts hidden. Tick
 * runs every frame: it makes the window's visibility match _open and calls Fill again only when
 * the chosen metric differs from _built. Fill reads the recorder's latest snapshot, formats
 * numbers for the current language, then builds either perk rows or kill rows. Show resets _built
 * and Destroy drops every Unity object so that Ensure can rebuild.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using Il2CppContent.Scripts.Data_Management.Perks.Techniques;
using Il2CppContent.Scripts.Data_Management.Recipes;
using Il2CppContent.Scripts.Data_Management.Stages;
using Il2CppContent.Scripts.Data_Management.Tems;
using Il2CppContent.Scripts.Utils;
using SwarmKit.Data.Services;
using SwarmKit.RunStats.Models;
using UnityEngine;
using UnityEngine.UI;
using SwarmKit.Services;
using SwarmKit.UI.Services;

namespace SwarmKit.RunStats.Services;

/// <summary>
/// Owns the Unity objects it creates; Destroy is the one place that releases them.
/// </summary>
internal sealed class StatsWindow
{
    /// <summary>
    /// Pixel width of the centered panel, used by Centered for both the panel and its backing fill.
    /// </summary>
    private const float Width = 900f;
    /// <summary>
    /// Height of every ranked row and of the placeholder label shown for an empty list.
    /// </summary>
    private const float RowHeight = 38f;

    private readonly RunRecorder _run;
    /// <summary>
    /// Top-level object under UiBuilder.Canvas, with its own Canvas; null means not built or
    /// destroyed.
    /// </summary>
    private GameObject? _root;
    /// <summary>
    /// Full-screen dim layer holding the panel; Tick sets its active state from _open.
    /// </summary>
    private GameObject? _window;
    private Il2CppTMPro.TextMeshProUGUI? _title;
    private Il2CppTMPro.TextMeshProUGUI? _summary;
    /// <summary>
    /// Chart texture, which lives outside the hierarchy, so it is destroyed by hand before each new
    /// render and in Destroy.
    /// </summary>
    private Texture2D? _chart;
    private Transform? _list;
    /// <summary>
    /// Per-frame callback returned by the close button, called from Tick only while the window is
    /// open.
    /// </summary>
    private Action? _tickClose;
    /// <summary>
    /// Redraws the selector text after Step changes _metric.
    /// </summary>
    private Action? _refreshSelector;
    /// <summary>
    /// Language the labels were built in; Show rebuilds everything when it no longer matches,
    /// because texts are set only at build time.
    /// </summary>
    private string _language = "";
    private bool _open;
    /// <summary>
    /// Index of the shown view, from 0 to MetricCount - 1; indexes below Metrics.Length pick a perk
    /// metric and the last one picks enemy kills.
    /// </summary>
    private int _metric;
    /// <summary>
    /// Metric that was last filled; -1 forces the next open Tick to call Fill.
    /// </summary>
    private int _built = -1;
    /// <summary>
    /// Length in seconds of the sliding window used by PerSecond.
    /// </summary>
    private const float DpsWindow = 10f;
    /// <summary>
    /// Each tuple holds a French label, an English label, a value read from a PerkStat and a unit
    /// suffix. An empty suffix makes rows show whole numbers with their share of the total, while a
    /// suffix shows one decimal and no share. The ratio metrics give 0 when ActiveTime or Uses is
    /// 0, and Fill then drops those rows.
    /// </summary>
    private static readonly (string French, string English, Func<PerkStat, float> Value, string Unit)[] Metrics =
    {
        ("Dégâts infligés", "Damage dealt", p => p.Dealt, ""),
        ("Dégâts par seconde", "Damage per second", p => p.ActiveTime > 0 ? p.Dealt / p.ActiveTime : 0f, "/s"),
        ("Dégâts par utilisation", "Damage per use", p => p.Uses > 0 ? p.Dealt / p.Uses : 0f, "/u"),
        ("Dégâts bloqués", "Damage blocked", p => p.Blocked, ""),
        ("Dégâts évités", "Damage avoided", p => p.Avoided, ""),
        ("Soins", "Healing", p => p.Healed, ""),
        ("Utilisations", "Uses", p => p.Uses, "")
    };
    /// <summary>
    /// One slot more than Metrics, for the kills view: 7 metrics give 8 views.
    /// </summary>
    private static int MetricCount => Metrics.Length + 1;
    /// <summary>
    /// Replaced by NumberFormat() at every Fill; until the first fill it stays the invariant
    /// format.
    /// </summary>
    private System.Globalization.NumberFormatInfo _numbers =
        System.Globalization.CultureInfo.InvariantCulture.NumberFormat;
    /// <summary>
    /// Maps a synergy technique ID to its base technique ID; stays null until the recipes yield at
    /// least one pair.
    /// </summary>
    private Dictionary<int, int>? _synergyBase;

    public StatsWindow(RunRecorder run) { _run = run; }

    public void Show()
    {
        // Labels are written in the build language, so a language change tears the tree down and
        // Ensure rebuilds it.
        if (_root != null && _language != Localization.CurrentLanguage) Destroy();
        if (!Ensure() || _root == null) return;
        _root.SetActive(true);
        // Forces a refill on the next open Tick, even for the same metric, so that newer snapshots
        // appear; _open is left as is.
        _built = -1;
    }

    public void Hide()
    {
        // Clearing _open means the window is closed again the next time Show is called.
        _open = false;
        if (_root != null) _root.SetActive(false);
    }

    public void Tick()
    {
        if (_root == null || _window == null || !_root.activeSelf) return;
        // This runs before the _open check so that closing the window also hides it.
        if (_window.activeSelf != _open) _window.SetActive(_open);
        if (!_open) return;
        _tickClose?.Invoke();
        // Fills only when the metric changed or Show reset _built, not every frame.
        if (_built == _metric) return;
        // _built is set before Fill, so a Fill that throws is not retried until Show or Step
        // changes the state; setting _open to false closes the window on the next Tick.
        _built = _metric;
        try { Fill(); }
        catch (Exception ex)
        {
            SwarmKitLog.Error("Remplissage de la fenêtre des statistiques", ex);
            _open = false;
        }
    }

    private bool Ensure()
    {
        // Idempotent: the tree is built only once per Destroy.
        if (_root != null) return true;
        try
        {
            _language = Localization.CurrentLanguage;
            _root = UiBuilder.CreateChild(UiBuilder.Canvas.transform, "SwarmKit.RunStats");
            Stretch(_root.GetComponent<RectTransform>(), 0, 0, 0, 0);
            var canvas = _root.AddComponent<Canvas>();
            // Override sorting with the highest short order draws this canvas above the game's
            // other canvases.
            canvas.overrideSorting = true;
            canvas.sortingOrder = short.MaxValue;
            // Needed so that the buttons on this canvas receive clicks.
            _root.AddComponent<GraphicRaycaster>();

            // The toggle button sits on _root, outside _window, so it stays visible while the
            // window is hidden.
            TopRight(UiControls.Button(_root.transform, T("Statistiques détaillées", "Detailed statistics"),
                () => _open = !_open, height: 34f).GetComponent<RectTransform>(),
                new Vector2(280, 34), new Vector2(-24, -66));

            _window = UiBuilder.CreateChild(_root.transform, "Dim");
            Stretch(_window.GetComponent<RectTransform>(), 0, 0, 0, 0);
            UiBuilder.AddBackground(_window, new Color(0, 0, 0, 0.9f));

            // A dark fill 10 px inside the panel's bounds, created before the panel so that it
            // draws behind it.
            var fill = UiBuilder.CreateChild(_window.transform, "Fill");
            Centered(fill.GetComponent<RectTransform>(), 10);
            UiBuilder.AddBackground(fill, new Color(0.05f, 0.07f, 0.11f, 1f));

            var panel = UiBuilder.CreateChild(_window.transform, "Window");
            Centered(panel.GetComponent<RectTransform>(), 0);
            UiSkin.Apply(UiBuilder.AddBackground(panel, Color.white), UiSkin.Window);
            BuildPanel(panel.transform);

            // Starts hidden; Tick shows it once _open becomes true.
            _window.SetActive(false);
            return true;
        }
        catch (Exception ex)
        {
            SwarmKitLog.Error("Fenêtre des statistiques", ex);
            // A partly built tree is torn down, so Show returns without showing anything.
            Destroy();
            return false;
        }
    }

    /// <summary>
    /// Stacks the title (18 to 58 px from the top), the summary (60 to 88), the metric selector
    /// (100 to 134) and a scroll list that starts 150 px down with 28 px margins.
    /// </summary>
    private void BuildPanel(Transform panel)
    {
        _title = UiBuilder.AddLabel(panel.transform, "Title", "", GameStyle.Accent, GameStyle.FontSize + 6,
            Il2CppTMPro.TextAlignmentOptions.Center);
        _title.fontStyle = Il2CppTMPro.FontStyles.Bold;
        TopBand(_title.rectTransform, 18, 40, 60);
        _summary = UiBuilder.AddLabel(panel.transform, "Summary", "", GameStyle.Text, GameStyle.FontSize,
            Il2CppTMPro.TextAlignmentOptions.Center);
        TopBand(_summary.rectTransform, 60, 28, 24);
        var (close, tick) = UiControls.CloseButton(panel.transform, () => _open = false);
        _tickClose = tick;
        TopRight(close.GetComponent<RectTransform>(), new Vector2(40, 32), new Vector2(-14, -14));

        var selector = UiBuilder.CreateChild(panel.transform, "Metric");
        TopBand(selector.GetComponent<RectTransform>(), 100, 34, 220);
        _refreshSelector = UiControls.Selector(selector.transform, () => MetricLabel(_metric),
            () => Step(-1), () => Step(1));

        var scroll = UiBuilder.CreateChild(panel.transform, "List");
        Stretch(scroll.GetComponent<RectTransform>(), 28, 28, 28, 150);
        _list = UiControls.ScrollView(scroll.transform, "Scroll");
    }

    private void Step(int delta)
    {
        // Adding MetricCount before the modulo keeps the result non-negative: with 8 views,
        // stepping -1 from 0 gives (0 - 1 + 8) % 8 = 7, the kills view. Tick then sees that
        // _metric differs from _built and refills.
        _metric = (_metric + delta + MetricCount) % MetricCount;
        _refreshSelector?.Invoke();
    }

    private static string MetricLabel(int metric) =>
        metric < Metrics.Length
            ? T(Metrics[metric].French, Metrics[metric].English)
            : T("Ennemis vaincus", "Enemies defeated");

    /// <summary>
    /// French comes first here but is passed second, because Pick takes the English text first.
    /// </summary>
    private static string T(string french, string english) => LocalizedTexts.Pick(english, french);

    private static System.Globalization.NumberFormatInfo NumberFormat()
    {
        // Cloning yields a writable copy, so the shared invariant format is never changed.
        var numbers = (System.Globalization.NumberFormatInfo)
            System.Globalization.CultureInfo.InvariantCulture.NumberFormat.Clone();
        // The first word of the language name picks the separators: French gives 12 345,6, German
        // gives 12.345,6 and any other language gives 12,345.6.
        var language = Localization.CurrentLanguage.Split(' ')[0];
        var (group, decimals) = language switch
        {
            "French" or "Polish" or "Russian" => (" ", ","),
            "German" or "Spanish" or "Italian" or "Portuguese" => (".", ","),
            _ => (",", ".")
        };
        numbers.NumberGroupSeparator = group;
        numbers.NumberDecimalSeparator = decimals;
        return numbers;
    }

    private static string TemName(string tem)
    {
        // When the stored string parses as an enum name, it is localized by the enum's numeric
        // value, with the raw string as fallback.
        return Enum.TryParse<TemEnumHandler.TemEnum>(tem, out var realId)
            ? Localization.Get(GameTerms.TemName((int)realId), tem)
            : tem;
    }

    private static string StageName(string stage)
    {
        // The key uses two digits, so stage value 3 reads Stages/STAGE_03.
        return Enum.TryParse<StageSo.StageEnum>(stage, out var real)
            ? Localization.Get($"Stages/STAGE_{(int)real:00}", stage)
            : stage;
    }

    private void Fill()
    {
        // These stay null only if Ensure failed partway, so there is nothing to write into.
        if (_title == null || _summary == null || _list == null)
        {
            SwarmKitLog.Warn("Fenêtre des statistiques incomplète : rien à remplir.");
            return;
        }
        var last = _run.Last;
        _numbers = NumberFormat();
        // The title is set before the snapshot check, so it shows even for a run with no records.
        _title.text = $"{TemName(_run.Tem)} — {StageName(_run.Stage)}";
        // Old rows and the old chart are removed before any new ones are added.
        UiControls.Clear(_list);
        if (last == null)
        {
            _summary.text = T("Aucun relevé pour cette partie.", "No records for this run.");
            return;
        }
        var kills = last.Kills.Values.Sum();
        var damage = last.Perks.Sum(p => p.Dealt);
        // Average damage over the whole run; a zero duration gives 0 instead of dividing by zero.
        var dps = last.Time > 0 ? damage / last.Time : 0f;
        _summary.text = $"{TimeSpan.FromSeconds(last.Time):mm\\:ss} · {kills.ToString("N0", _numbers)} " +
                        $"{T("ennemis vaincus", "enemies defeated")} · {damage.ToString("N0", _numbers)} " +
                        $"{T("dégâts", "damage")} ({dps.ToString("N0", _numbers)}/s) · " +
                        $"{last.Walked.ToString("N0", _numbers)} {T("m parcourus", "m walked")}";

        var unit = _metric < Metrics.Length ? Metrics[_metric].Unit : "";
        var rows = _metric < Metrics.Length ? PerkRows(_list, last) : KillRows(_list, last);
        // Rows with zero or negative values are dropped and the rest sorted highest first.
        rows = rows.Where(r => r.Value > 0).OrderByDescending(r => r.Value).ToList();
        if (rows.Count == 0)
        {
            UiBuilder.AddLabel(_list, "Empty", T("Rien à afficher pour cette mesure.", "Nothing to show for this measure."),
                    GameStyle.TextMuted, textAlignment: Il2CppTMPro.TextAlignmentOptions.Left)
                .gameObject.AddComponent<LayoutElement>().preferredHeight = RowHeight;
            return;
        }
        // The top value sets the full bar length, so the first row always has a full bar.
        var max = rows[0].Value;
        // Shares are shown only for additive metrics; for rates and per-use values, total 0 turns
        // the percentage off in AddRow.
        var total = unit == "" ? rows.Sum(r => r.Value) : 0f;
        foreach (var (name, value, color) in rows) AddRow(_list, name, value, max, total, unit, color);
    }

    private List<(string Name, float Value, Color Color)> PerkRows(Transform list, Snapshot last)
    {
        // The series are the 8 highest-damage groups in the last snapshot; they also set the row
        // colors whatever the metric.
        var value = Metrics[_metric].Value;
        var series = Dealt(last).Where(g => g.Value > 0).OrderByDescending(g => g.Value)
            .Take(Chart.Shown).Select(g => g.Key).ToList();
        // Damage dealt gets a cumulative stacked chart built from every snapshot; damage per
        // second gets a windowed rate chart; other metrics get no chart.
        if (series.Count > 0 && _metric == 0)
            AddChart(list, _run.Snapshots.Select(s => Chart.Split(Dealt(s), series)).ToArray());
        if (series.Count > 0 && _metric == 1) AddChart(list, PerSecond(series), "/s");
        // There is one row per perk, not per group, so perks that share a group share a color; a
        // perk outside the top 8 looks up index -1.
        return last.Perks.Where(p => p.Kind != "Glitch")
            .Select(p => (Label(p), value(p), Chart.ColorOf(series.IndexOf(Group(p))))).ToList();
    }

    private List<(string Name, float Value, Color Color)> KillRows(Transform list, Snapshot last)
    {
        // The 8 enemies with the most kills become the chart series and set the colors.
        var series = last.Kills.Where(k => k.Value > 0)
            .OrderByDescending(k => k.Value).Take(Chart.Shown).Select(k => k.Key).ToList();
        if (series.Count > 0)
            AddChart(list, _run.Snapshots.Select(s => Chart.Split(
                s.Kills.ToDictionary(k => k.Key, k => (float)k.Value), series)).ToArray());
        // Built again on every fill: the first enemy entry per ID gives a localized name, with its
        // own Name as fallback.
        var names = GameDb.AllEnemies.GroupBy(e => e.ID)
            .ToDictionary(g => g.Key, g => Localization.Get(
                GameTerms.TemName((int)g.First().temEnum), g.First().Name));
        // An enemy with no chart series looks up color index -1, as in PerkRows.
        return last.Kills.Select(k => (
            EnemyName(names, k.Key), (float)k.Value, Chart.ColorOf(series.IndexOf(k.Key)))).ToList();
    }

    /// <summary>Technique à laquelle rattacher un perk : ses synergies d'éléments passent par
    /// des perks à part entière, mais c'est bien la même technique qu'il faut additionner.</summary>
    private int BaseTech(int id)
    {
        // The map is built lazily from every recipe that links a synergy technique to a base
        // technique.
        if (_synergyBase == null)
        {
            var synergyBase = new Dictionary<int, int>();
            foreach (var recipe in GameDb.AllRecipes)
            {
                var synergy = recipe?.synergyTech?.TryCast<PlayerTechSo>();
                var baseTech = recipe?.baseTech?.TryCast<PlayerTechSo>();
                if (synergy != null && baseTech != null) synergyBase[synergy.ID] = baseTech.ID;
            }
            // When no pair is found, nothing is cached, so the scan runs again on the next call.
            if (synergyBase.Count == 0) return id;
            _synergyBase = synergyBase;
        }
        // IDs without a synergy entry stand for themselves.
        return _synergyBase.TryGetValue(id, out var baseId) ? baseId : id;
    }

    /// <summary>Regroupe les perks par origine joueuse (technique, équipement) ou par perk
    /// individuel.</summary>
    private string Group(PerkStat p) => p is { Kind: "Tech" } tech ? $"Tech:{BaseTech(tech.Id)}"
        : p is { Kind: "Status", SourceKind: "Tech" } techStatus ? $"Tech:{BaseTech(techStatus.Source)}"
        : p is { Kind: "Status", SourceKind: "Gear" } gearStatus ? $"Gear:{gearStatus.Source}" : $"{p.Kind}:{p.Id}";

    /// <summary>
    /// Adds up the damage per group within one snapshot, leaving out glitches, to feed the charts
    /// and the series ranking.
    /// </summary>
    private Dictionary<string, float> Dealt(Snapshot s) =>
        s.Perks.Where(p => p.Kind != "Glitch").GroupBy(Group)
            .ToDictionary(g => g.Key, g => g.Sum(p => p.Dealt));

    /// <summary>Dégâts par seconde : ce qui a été infligé dans la fenêtre glissante de la mesure,
    /// pas depuis le début.</summary>
    private float[][] PerSecond(List<string> series)
    {
        // For snapshots at 0, 5, 12 and 20 s, index 3 moves start past 0 and 5 (both older than 20
        // - 10), so it compares against 12: dt = 8 and each rate is the gain since 12 s divided by
        // 8.
        var all = _run.Snapshots;
        var dealt = all.Select(Dealt).ToList();
        var bands = new float[all.Count][];
        var start = 0;
        for (var i = 0; i < all.Count; i++)
        {
            while (start < i && all[start].Time < all[i].Time - DpsWindow) start++;
            // When no older snapshot is within reach, the previous snapshot is used instead, or
            // index 0 for the first one.
            var before = start < i ? start : Math.Max(0, i - 1);
            var dt = all[i].Time - all[before].Time;
            // Zero elapsed time, as at the first snapshot, gives an all-zero band of series.Count
            // + 1 values.
            if (dt <= 0) bands[i] = new float[series.Count + 1];
            else
            {
                // A group's gain is measured against its value in the reference snapshot (0 if
                // absent) and negative changes are clamped to 0.
                var rate = dealt[i].ToDictionary(g => g.Key,
                    g => Math.Max(0, g.Value - dealt[before].GetValueOrDefault(g.Key)) / dt);
                bands[i] = Chart.Split(rate, series);
            }
        }
        return bands;
    }

    private List<(float Time, Color32 Color)> Marks()
    {
        var marks = new List<(float, Color32)>();
        var all = _run.Snapshots;
        // Starts at 1 because each snapshot is compared with the one before it, so the first
        // snapshot never yields a mark.
        for (var i = 1; i < all.Count; i++)
        {
            // The highest level per kind and ID among the previous snapshot's perks that are still
            // held.
            var before = all[i - 1].Perks.Where(p => !p.Gone)
                .GroupBy(p => (p.Kind, p.Id)).ToDictionary(g => g.Key, g => g.Max(p => p.Level));
            foreach (var perk in all[i].Perks.Where(p => !p.Gone))
            {
                // A mark is made only for a perk that is new or whose level rose; statuses, skills
                // and dash make no mark.
                if (before.TryGetValue((perk.Kind, perk.Id), out var lastLevel) && perk.Level <= lastLevel)
                    continue;
                if (perk.Kind == "Tech") marks.Add((all[i].Time, Chart.TechMark));
                else if (perk.Kind == "Gear") marks.Add((all[i].Time, Chart.GearMark));
                else if (perk.Kind == "Glitch") marks.Add((all[i].Time, Chart.GlitchMark));
            }
        }
        return marks;
    }

    private void AddChart(Transform list, float[][] bands, string unit = "")
    {
        // Only one chart exists at a time; the previous texture is released before a new one is
        // rendered.
        if (_chart != null) _chart.SafeDestroy();
        // Renders at 820×240 and reports the highest plotted value through highest, which labels
        // the chart's top.
        _chart = Chart.Render(_run.Snapshots, bands, Marks(), 820, 240, out var highest);
        var last = _run.Last;
        // Without a texture or a snapshot, no chart or axis rows are added.
        if (_chart == null || last == null) return;
        var container = UiControls.Row(list, "Chart", 240f);
        var image = container.AddComponent<RawImage>();
        image.texture = _chart;
        // The image does not intercept pointer events.
        image.raycastTarget = false;
        var max = UiBuilder.AddLabel(container.transform, "Max", highest.ToString("N0", _numbers) + unit,
            GameStyle.Text, GameStyle.FontSize - 2, Il2CppTMPro.TextAlignmentOptions.Left);
        Columns(max.rectTransform, 0f, 0.3f, 0);
        // The max label sits in the top 12% of the chart row, over the left 30%.
        max.rectTransform.anchorMin = new Vector2(0f, 0.88f);
        max.rectTransform.offsetMin = new Vector2(8f, 0f);

        // The axis row shows the start at 0:00, a color legend for the three mark kinds and the
        // run's last time.
        var axis = UiControls.Row(list, "Axis", 30);
        Columns(UiBuilder.AddLabel(axis.transform, "Start", "0:00", GameStyle.TextMuted,
            GameStyle.FontSize - 2, Il2CppTMPro.TextAlignmentOptions.Left).rectTransform, 0f, 0.2f, 0);
        var legend = UiBuilder.AddLabel(axis.transform, "Legend",
            $"<color={Hex(Chart.TechMark)}>|</color> technique   " +
            $"<color={Hex(Chart.GearMark)}>|</color> {T("équipement", "gear")}   " +
            $"<color={Hex(Chart.GlitchMark)}>|</color> glitch",
            GameStyle.TextMuted, GameStyle.FontSize - 2, Il2CppTMPro.TextAlignmentOptions.Center);
        legend.fontStyle = Il2CppTMPro.FontStyles.Bold;
        Columns(legend.rectTransform, 0.2f, 0.8f, 0);
        Columns(UiBuilder.AddLabel(axis.transform, "End", $"{TimeSpan.FromSeconds(last.Time):mm\\:ss}",
            GameStyle.TextMuted, GameStyle.FontSize - 2, Il2CppTMPro.TextAlignmentOptions.Right).rectTransform, 0.8f, 1f, 0);
    }

    /// <summary>
    /// RGB only, with the alpha dropped, in the form TMP color tags take.
    /// </summary>
    private static string Hex(Color32 color) => $"#{color.r:X2}{color.g:X2}{color.b:X2}";

    private static string EnemyName(Dictionary<int, string> names, int id)
    {
        if (names.TryGetValue(id, out var name)) return name;
        // IDs from 1000 up are read as variants of ID / 1000: 12003 falls back to base 12, while
        // an unknown ID below 1000 shows as #ID.
        if (id < 1000 || !names.TryGetValue(id / 1000, out var baseName)) return $"#{id}";
        // Élément connu côté variant, pas côté tem de base : on le reconnaît à sa terminaison.
        var baseEnum = ((TemEnumHandler.TemEnum)(id / 1000)).ToString();
        var variantEnum = ((TemEnumHandler.TemEnum)id).ToString();
        // If the variant's enum name starts with the base name and the rest parses as an element
        // type, the localized element name (three-digit key) is appended; otherwise the base name
        // alone is shown.
        return variantEnum.StartsWith(baseEnum, StringComparison.Ordinal)
               && Enum.TryParse<Il2CppContent.Scripts.Data_Management.Elements.ElementSo.ElementType>(
                   variantEnum[baseEnum.Length..], out var element)
            ? $"{baseName} ({Localization.Get($"Types/TYPE_{(int)element:000}", element.ToString())})"
            : baseName;
    }

    /// <summary>
    /// The kind picks the localization key; the default case, which covers techniques and glitches,
    /// shows the level and marks perks that are gone.
    /// </summary>
    private static string Label(PerkStat p) => p.Kind switch
    {
        "Gear" => $"{Localization.Get(GameTerms.GearName(p.Id), p.Name)} ({T("équipement", "gear")})",
        "Skill" => $"{Localization.Get($"Skills/BG_{p.Id}", p.Name)} ({T("compétence", "skill")})",
        "Dash" => Localization.Get("IngameMenus/EndOfTheRun/Build/DASHDMG_LBL", T("Dégâts de ruée", "Dash damage")),
        "Status" => $"{p.Name} ({T("état", "status")})",
        _ => $"{p.Name} {T("niv.", "lv.")} {p.Level}{(p.Gone ? T(" (retirée)", " (removed)") : "")}"
    };

    /// <summary>
    /// Lays out the name over 0 to 40%, a bar track over 41 to 74% with a 10 px vertical inset, and
    /// the value over 75 to 100%.
    /// </summary>
    private void AddRow(Transform list, string name, float value, float max, float total, string unit, Color color)
    {
        var row = UiControls.Row(list, "Row", RowHeight);
        Columns(UiBuilder.AddLabel(row.transform, "Name", name, GameStyle.Text, GameStyle.FontSize,
            Il2CppTMPro.TextAlignmentOptions.Left).rectTransform, 0f, 0.4f, 0);
        var track = UiBuilder.CreateChild(row.transform, "Track");
        Columns(track.GetComponent<RectTransform>(), 0.41f, 0.74f, 10);
        UiBuilder.AddBackground(track, new Color(1, 1, 1, 0.08f));
        var bar = UiBuilder.CreateChild(track.transform, "Bar");
        var rect = bar.GetComponent<RectTransform>();
        rect.anchorMin = Vector2.zero;
        // The bar fills value / max of the track: 250 with a max of 1000 gives 0.25, and a max of
        // 0 gives an empty bar.
        rect.anchorMax = new Vector2(max > 0 ? Mathf.Clamp01(value / max) : 0f, 1f);
        rect.offsetMin = rect.offsetMax = Vector2.zero;
        UiBuilder.AddBackground(bar, color);
        // With no unit, 250 of a 1000 total reads 250 plus a 25% share; with a unit such as /s, it
        // reads 12.5/s with no share.
        var detail = (unit == "" ? value.ToString("N0", _numbers) : value.ToString("N1", _numbers) + unit)
                     + (total > 0 ? "  (" + (value / total).ToString("P0", _numbers) + ")" : "");
        Columns(UiBuilder.AddLabel(row.transform, "Value", detail, GameStyle.Accent, GameStyle.FontSize,
            Il2CppTMPro.TextAlignmentOptions.Right).rectTransform, 0.75f, 1f, 0);
    }

    /// <summary>Column of a row, with a 4px horizontal margin and a vertical inset.</summary>
    private static void Columns(RectTransform rect, float from, float to, float inset)
    {
        rect.anchorMin = new Vector2(from, 0f);
        rect.anchorMax = new Vector2(to, 1f);
        rect.offsetMin = new Vector2(4f, inset);
        rect.offsetMax = new Vector2(-4f, -inset);
    }

    /// <summary>Ancre une commande en haut à droite, à la taille et à la position données.</summary>
    private static RectTransform TopRight(RectTransform rect, Vector2 size, Vector2 position)
    {
        rect.anchorMin = rect.anchorMax = rect.pivot = Vector2.one;
        rect.sizeDelta = size;
        rect.anchoredPosition = position;
        return rect;
    }

    /// <summary>
    /// Pins the element to the parent's top edge, spanning from top to top + height pixels below
    /// it, inset by sides on the left and right.
    /// </summary>
    private static void TopBand(RectTransform rect, float top, float height, float sides)
    {
        rect.anchorMin = new Vector2(0, 1);
        rect.anchorMax = new Vector2(1, 1);
        rect.pivot = new Vector2(0.5f, 1f);
        rect.offsetMin = new Vector2(sides, -top - height);
        rect.offsetMax = new Vector2(-sides, -top);
    }

    /// <summary>
    /// A fixed width of 900 - 2 × inset, centered, spanning 8% to 92% of the parent's height, minus
    /// the inset top and bottom.
    /// </summary>
    private static void Centered(RectTransform rect, float inset)
    {
        rect.anchorMin = new Vector2(0.5f, 0.08f);
        rect.anchorMax = new Vector2(0.5f, 0.92f);
        rect.offsetMin = new Vector2(-Width / 2 + inset, inset);
        rect.offsetMax = new Vector2(Width / 2 - inset, -inset);
    }

    /// <summary>
    /// Fills the parent, less the given margin on each side.
    /// </summary>
    private static void Stretch(RectTransform rect, float left, float right, float bottom, float top)
    {
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.offsetMin = new Vector2(left, bottom);
        rect.offsetMax = new Vector2(-right, -top);
    }

    public void Destroy()
    {
        // Destroying the root also removes every child, including the list and labels.
        try { if (_root != null) _root.SafeDestroy(); } catch { }
        // The chart texture is not part of the hierarchy, so it is released separately.
        if (_chart != null) _chart.SafeDestroy();
        // Clearing the references lets Ensure rebuild; the callbacks are replaced on that rebuild,
        // and the synergy cache is kept.
        _root = null;
        _window = null;
        _title = _summary = null;
        _list = null;
        _chart = null;
    }
}
