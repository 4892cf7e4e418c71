/*
 * The rules the jobs rest on: the chart's split and stacking, the recorder's sampling and status
 * booking, the export's once-per-run rule, the window's views, rates, names and languages, and
 * the settings texts' columns.
 */
using Il2CppContent.Scripts.Data_Management.StatusConditions;
using Il2CppContent.Scripts.StatusConditions;
using Il2CppI2.Loc;
using MelonLoader;
using SwarmKit.RunStats.Models;
using SwarmKit.RunStats.Services;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace RunStats.Tests;

public sealed class RuleTests : HostTest
{
    /// <summary>
    /// The colour of chart pixels that no band covers: white at alpha 10 of 255.
    /// </summary>
    private static readonly Color32 Background = new(255, 255, 255, 10);

    [Fact]
    public void ChartSplit_PutsWhatNoSeriesTakesInTheLastSlot_NeverBelowZero()
    {
        var values = new Dictionary<string, float> { ["a"] = 5, ["b"] = 3, ["c"] = 2 };
        // Series a and b take 5 and 3; c is in no series, so its 2 goes to the last slot.
        Assert.Equal(new[] { 5f, 3f, 2f }, Chart.Split(values, new[] { "a", "b" }));
        // A series with no value gets 0; a takes 5, and the other 5, from b and c, fills the last
        // slot.
        Assert.Equal(new[] { 0f, 5f, 5f }, Chart.Split(values, new[] { "x", "a" }));
        // Here the rest is the −3 of b, which the last slot raises to 0.
        Assert.Equal(new[] { 5f, 0f }, Chart.Split(new Dictionary<string, float> { ["a"] = 5, ["b"] = -3 }, new[] { "a" }));
    }

    [Fact]
    public void ChartRender_StacksBandsUpToTheLargestTotal_DrawsMarks_AndRefusesBadInput()
    {
        var snapshots = new[] { Snap(0f), Snap(10f) };
        var bands = new[] { new[] { 30f, 90f }, new[] { 60f, 60f } };
        // Each inner array of bands is one sample's band values, so both samples total 120, which
        // becomes the chart's top value.
        var pixels = Chart.Render(snapshots, bands, new[] { (0f, Chart.GearMark) }, 10, 100, out var max).GetPixels32();
        Assert.Equal(120f, max);
        // The mark at 0 s covers columns 0 and 1, checked here at row 50.
        Assert.Equal((Chart.GearMark, Chart.GearMark), (pixels[50 * 10 + 0], pixels[50 * 10 + 1]));
        // A pixel's index is row × 10 + column; column 2 follows the first sample, where 30 of 120
        // fills 25 of the 100 rows, so row 24 has the first band's colour and row 30 the last
        // band's.
        Assert.Equal((Chart.Colors[0], Chart.Colors[^1]), (pixels[24 * 10 + 2], pixels[30 * 10 + 2]));
        // Column 9 follows the second sample: 60 of 120 fills 50 rows, so the edge lies between
        // rows 49 and 51.
        Assert.Equal((Chart.Colors[0], Chart.Colors[^1]), (pixels[49 * 10 + 9], pixels[51 * 10 + 9]));

        // One band array for two samples is refused, and max falls back to 1.
        Assert.Null(Chart.Render(snapshots, bands[..1], new (float, Color32)[0], 10, 100, out max));
        Assert.Equal(1f, max);
        Assert.Null(Chart.Render(snapshots, bands, new (float, Color32)[0], 4096, 2048, out _));
        Assert.Contains("[Warning] Graphe non tracé : 2 relevés, 1 bandes, 10×100.", Log.ToString());
    }

    [Fact]
    public void Tick_ForcedSamplesAtOnce_OverwritesTheSameTime_NeedsALocalPlayer_AndStopsAtTheCap()
    {
        Host.StartRun();
        Host.Play(1f);
        // Two forced ticks at the same 1 s leave one sample there.
        Run.Tick(true);
        Run.Tick(true);
        Assert.Equal(new[] { 0.5f, 1f }, Run.Snapshots.Select(s => s.Time));
        Host.Players.LocalPlayer = null;
        Host.Player.timeAlive = 2f;
        // With no local player nothing is sampled, though the clock moved to 2 s.
        Run.Tick(true);
        Assert.Equal(2, Run.Snapshots.Count);
        Host.Players.LocalPlayer = Host.Player;
        // The loop forces 10,800 ticks at 2, 3, … 10,801 s on top of the two samples held; the
        // count stays at 10,800, and the newest sample carries the last tick's time.
        for (var i = 0; i < 10_800; i++, Host.Player.timeAlive++) Run.Tick(true);
        Assert.Equal((10_800, Host.Player.timeAlive - 1), (Run.Snapshots.Count, Run.Last!.Time));
        Host.StartRun();
        Assert.Empty(Run.Snapshots);
    }

    [Fact]
    public void StatusDamage_IsKeyedByStatusAndSource_AndAllOfAPerksStatusesLeaveItsRow()
    {
        Host.StartRun();
        new StatusCondition { statusType = StatusConditionSo.StatusConditionType.Poisoned, sourcePerk = Host.Bolt }.AddDamageToTech(5f);
        new StatusCondition { statusType = StatusConditionSo.StatusConditionType.Burned, sourcePerk = Host.Shield }.AddDamageToTech(7f);
        Host.Burn.AddDamageToTech(3f);
        // Two 3-point hits of the same burn from Spark Bolt add into one row of 6.
        Host.Burn.AddDamageToTech(3f);
        Run.Tick(true);
        var perks = Run.Last!.Perks;
        // The same burn from another perk, and another status from the same perk, each get a row
        // of their own.
        Assert.Equal(new[] { "100002 Burn · Spark Bolt 6", "150006 Burn · Iron Shield 7", "200002 Poisoned · Spark Bolt 5" },
            perks.Where(p => p.Kind == "Status").Select(p => $"{p.Id} {p.Name} {p.Dealt}").Order(StringComparer.Ordinal));
        // The rows of the perks that applied them end at 0: all status damage has left them.
        Assert.All(perks.Where(p => p.Kind is "Tech" or "Gear"), p => Assert.Equal(0f, p.Dealt));
    }

    [Fact]
    public void Export_FollowsTheSetting_ComesAgainWithANewRun_AndIsNotRetriedAfterAFailure()
    {
        var setting = (MelonPreferences_Entry<bool>)MelonPreferences.CreateCategory("SwarmKit_RunStats").Entries.Single();
        // The preferences live in a static list that every test shares, so the finally turns the
        // setting back on even when the run throws.
        setting.Value = false;
        try
        {
            Host.StartRun();
            Host.Play(3f);
            Host.Menu.PreShow();
        }
        finally { setting.Value = true; }
        Assert.DoesNotContain("Relevés exportés", Log.ToString());
        Host.StartRun();
        Host.Play(3f);
        Host.Menu.PreShow();
        // A file where the modding folder goes makes the next export fail.
        var modding = Path.Combine(Documents, Path.GetRelativePath(Documents, ExportFolder()).Split(Path.DirectorySeparatorChar)[0]);
        Directory.Delete(modding, true);
        File.WriteAllText(modding, "");
        Host.StartRun();
        Host.Play(3f);
        Host.Menu.PreShow();
        // A second end-screen show in the failed run makes no second attempt, so a single warning
        // is logged.
        Host.Menu.PreShow();
        Assert.Single(Log.ToString().Split('\n'), l => l.StartsWith("[RunStats] [Warning] Export des relevés impossible : "));
    }

    [Fact]
    public void Selector_StepsThroughAllEightViewsBothWays_WithChartsAndWithoutEmptyRows()
    {
        OpenWindow();
        var views = new List<string>();
        // Eight clicks go once round all views and end on Damage dealt, the view the window opens
        // on.
        for (var i = 0; i < 8; i++)
        {
            Host.Click(">");
            Host.Frame(0f);
            // The chart adds four texts before the rows: its top value, start, legend and end.
            var screen = Host.Screen();
            var rows = screen.Contains("0:00") ? 11 : 7;
            // screen[4] is the view's name, and each row is a name and a value; an empty view's
            // lone message gives (8 − 7) / 2 = 0 rows by integer division.
            views.Add($"{screen[4]}{(rows == 11 ? " +chart" : "")}: {screen[rows]} ({(screen.Count - rows) / 2} rows)");
        }
        Assert.Equal(new[]
        {
            "Damage per second +chart: Spark Bolt lv. 2 (3 rows)", "Damage per use: Spark Bolt lv. 2 (2 rows)",
            "Damage blocked: Iron Shield (gear) (1 rows)", "Damage avoided: Nothing to show for this measure. (0 rows)",
            "Healing: Focus (skill) (1 rows)", "Uses: Spark Bolt lv. 2 (2 rows)", "Enemies defeated +chart: Sparkit (3 rows)",
            "Damage dealt +chart: Spark Bolt lv. 2 (5 rows)",
        }, views);
        Host.Click("<");
        Host.Frame(0f);
        Assert.Equal("Enemies defeated", Host.Screen()[4]);
    }

    [Fact]
    public void DamagePerSecondChart_CountsOnlyTheLastTenSeconds()
    {
        Host.StartRun();
        Host.Play(10f);
        // The clock moves from 10 s to 22 s in half-second frames after the played part.
        for (var i = 0; i < 24; i++, Host.Player.timeAlive += 0.5f) Host.Frame();
        Host.Menu.PreShow();
        Host.Click("Detailed statistics");
        Host.Click(">");
        Host.Frame(0f);
        // The chart is 820 pixels wide, and one click from Damage dealt shows damage per second.
        var pixels = Resources.FindObjectsOfTypeAll<RawImage>().Single(i => i.texture != null).texture.GetPixels32();
        // In row 0, column 149 falls early in the run and must be drawn, while column 819, at 22
        // s, must be empty.
        Assert.NotEqual(Background, pixels[149]);
        Assert.Equal(Background, pixels[819]);
    }

    [Fact]
    public void KillRows_NameVariantsByTheirElement_AndUnknownEnemiesByNumber()
    {
        Host.StartRun();
        Host.Play(1f);
        // Kill counts of 50, 40 and 30 are added next to the host's own.
        foreach (var (id, kills) in new[] { (30005, 50), (999, 40), (77003, 30) }) Host.Player.DefeatedEnemies[id] = kills;
        Host.Menu.PreShow();
        Host.Click("Detailed statistics");
        Host.Click("<");
        Host.Frame(0f);
        var screen = Host.Screen();
        // Rows are ranked by kills, and the even texts are the names; enemies without a name show
        // as # and their number.
        Assert.Equal(new[] { "Pebblor", "#999", "#77003", "Sparkit", "Sparkit (Water)" },
            screen.SkipWhile(t => t != "00:01").Skip(1).Where((_, i) => i % 2 == 0));
    }

    [Fact]
    public void Window_IsRebuiltInANewLanguage_WithItsNumberSeparators()
    {
        OpenWindow();
        Host.Menu.PostHide();
        LocalizationManager.CurrentLanguage = "French";
        Host.Menu.PreShow();
        Host.Click("Statistiques détaillées");
        Host.Frame(0f);
        var screen = Host.Screen();
        // French groups thousands with a space.
        Assert.Equal(new[] { "Sparkit — Cavernes de cristal", "00:10 · 35 ennemis vaincus · 1 300 dégâts (130/s) · 60 m parcourus" },
            screen.Skip(1).Take(2));
        Assert.Equal(new[] { "Éclair niv. 2", "800  (62 %)" }, screen.SkipWhile(t => t != "00:10").Skip(1).Take(2));
        Host.Click(">");
        Host.Frame(0f);
        // Spark Bolt's 800 over 10 s is written 80,0/s, with a French decimal comma.
        Assert.Contains("80,0/s", Host.Screen());
        Host.Menu.PostHide();
        LocalizationManager.CurrentLanguage = "German";
        Host.Menu.PreShow();
        Host.Click("Detailed statistics");
        Host.Frame(0f);
        // German groups thousands with a dot.
        Assert.Contains("1.300 damage", Host.Screen()[2]);
    }

    [Fact]
    public void Window_HidesOnASceneLoadAndANewRun_AndIsDestroyedAtShutdown()
    {
        OpenWindow();
        // Loading scene 2 hides both the window and its toggle.
        Host.LoadScene(2);
        Assert.Empty(Host.Screen());
        Host.Menu.PreShow();
        Host.Frame(0f);
        Assert.Equal(new[] { "Detailed statistics" }, Host.Screen());
        Host.StartRun();
        Assert.Empty(Host.Screen());
        Host.Menu.PreShow();
        Host.Mod.OnDeinitializeMelon();
        // The stub's Destroy drops the root object from the live list that FindObjectsOfTypeAll
        // reads.
        Assert.DoesNotContain(Resources.FindObjectsOfTypeAll<GameObject>(), o => o.name == "SwarmKit.RunStats");
    }

    [Fact]
    public void PreferenceTexts_GiveEveryOtherLanguageTheEnglish_AddNothingTwice_AndWarnOnFailure()
    {
        // German is added before the scene loads, so the mod's texts get a third column.
        Host.Texts.mLanguages.Add(new LanguageData { Name = "German" });
        Host.LoadScene();
        var category = MelonPreferences.CreateCategory("SwarmKit_RunStats");
        // Registering again with other texts changes nothing already there.
        PreferenceTexts.Register(category, "Other", new Dictionary<string, (string, string, string)> { ["ExportJson"] = ("X", "Y", "Z") });
        Assert.Equal(new[] { "Export to JSON", "Exporter en JSON", "Export to JSON" },
            Host.Texts.GetTermData("Mods/SwarmKit_RunStats/ExportJson/Name").Languages);
        var name = Host.Texts.GetTermData("Mods/SwarmKit_RunStats/Name").Languages;
        Assert.Equal(name[0], name[2]);
        LocalizationManager.Sources.Clear();
        LocalizationManager.Sources.Add(new LanguageSourceData());
        // With the sources reduced to one empty source and no texts given, registration fails,
        // logs a warning naming the category and does not throw.
        PreferenceTexts.Register(category, "Other", null);
        Assert.Contains("[Warning] Traductions de 'SwarmKit_RunStats' : ", Log.ToString());
    }

    /// <summary>
    /// A snapshot at the given time, with no perks, no kills and zero in the other fields.
    /// </summary>
    private static Snapshot Snap(float time) => new(time, 0f, new List<PerkStat>(), new Dictionary<int, int>(), 0f);
}
