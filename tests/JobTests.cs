/*
 * One test per job of the mod, each driven as the host drives it: load, settings texts, a run's
 * records, status damage, the damage check, the export, the statistics window and dev entries.
 */
using System.Text.Json;
using HarmonyLib;
using Il2CppContent.Scripts.StatusConditions;
using Il2CppContent.Scripts.Zenject.Services.RunStats;
using Il2CppContent.UI.Menus.EndOfTheRun.Scripts;
using MelonLoader;
using SwarmKit.RunStats;
using SwarmKit.RunStats.Services;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace RunStats.Tests;

public sealed class JobTests : HostTest
{
    [Fact]
    public void Load_CreatesTheModFromMelonInfo_AppliesItsPatchesAndMakesItsSettings()
    {
        Assert.IsType<RunStatsMod>(Host.Mod);
        // Each of the four game methods must carry exactly one postfix, so a patch that is missing
        // or applied twice fails Single.
        foreach (var method in new[]
                 {
                     AccessTools.Method(typeof(EndOfTheRunMenu), nameof(EndOfTheRunMenu.PreShow)),
                     AccessTools.Method(typeof(EndOfTheRunMenu), nameof(EndOfTheRunMenu.PostHide)),
                     AccessTools.Method(typeof(StatusCondition), nameof(StatusCondition.AddDamageToTech)),
                     AccessTools.Method(typeof(RunStatsService), nameof(RunStatsService.StartRun)),
                 })
            Assert.Single(Harmony.GetPatchInfo(method).Postfixes);
        // The category already exists, so the stub hands back the mod's own instance with its
        // display name and entries.
        var category = MelonPreferences.CreateCategory("SwarmKit_RunStats");
        Assert.Equal("Statistiques de partie", category.DisplayName);
        // The mod makes a single setting, a bool that starts on.
        Assert.True(Assert.IsType<MelonPreferences_Entry<bool>>(Assert.Single(category.Entries)).Value);
    }

    [Fact]
    public void GameReady_AddsTheSettingsTextsInFrenchAndEnglish()
    {
        Host.LoadScene();
        // Column 0 holds English and column 1 French, and the terms sit under
        // Mods/SwarmKit_RunStats/.
        string Text(string term, int column) => Host.Texts.GetTermData("Mods/SwarmKit_RunStats/" + term).Languages[column];
        Assert.Equal(("Export to JSON", "Exporter en JSON"), (Text("ExportJson/Name", 0), Text("ExportJson/Name", 1)));
        Assert.StartsWith("Write each run's records", Text("ExportJson/Description", 0));
        Assert.StartsWith("Écrit les relevés", Text("ExportJson/Description", 1));
        Assert.Equal("Statistiques de partie", Text("Name", 1));
    }

    [Fact]
    public void Run_IsSampledEveryTwoSeconds_WithEachKindOfPerkAndGonePerksCarriedOver()
    {
        Host.StartRun();
        Host.Play(8.5f);
        // An 8.5 s run gives five samples: the first at 0.5 s, then one every two seconds up to
        // 8.5 s.
        Assert.Equal(new[] { 0.5f, 2.5f, 4.5f, 6.5f, 8.5f }, Run.Snapshots.Select(s => s.Time));
        var last = Run.Last!;
        Assert.Equal(new[] { "Tech:1", "Tech:4", "Gear:5", "Skill:7", "Dash:0", "Status:100002", "Glitch:9" },
            last.Perks.Select(p => $"{p.Kind}:{p.Id}"));
        // The glitch perk is no longer held but stays in the last sample, marked gone.
        Assert.True(last.Perks.Single(p => p.Kind == "Glitch").Gone);
        Assert.Equal(("Sparkit", "Caverns"), (Run.Tem, Run.Stage));
        // The last sample's GameTotal is the game's own dealt-damage figure, read from the player.
        Assert.Equal((17 * 3f, Host.Player.dealtDamage, 17), (last.Walked, last.GameTotal, last.Kills[12]));
    }

    [Fact]
    public void StatusDamage_HasItsOwnRow_OutOfItsTechniqueAndBackInTheExport()
    {
        Host.StartRun();
        Host.Play(10f);
        Host.Menu.PreShow();
        var status = Run.Last!.Perks.Single(p => p.Kind == "Status");
        // The burn that Spark Bolt applied is its own row, named status then technique, with 40
        // dealt and pointing back at technique 1.
        Assert.Equal(("Burn · Spark Bolt", 40f, 1, "Tech"), (status.Name, status.Dealt, status.Source, status.SourceKind));
        // Spark Bolt's own row shows the game's figure less those 40.
        Assert.Equal(Host.Bolt.DealtDamage - 40f, Run.Last.Perks.Single(p => p.Kind == "Tech" && p.Id == 1).Dealt);
        var folder = ExportFolder();
        // A 10 s run holds six samples, at 0.5, 2.5, 4.5, 6.5 and 8.5 s and the one the end screen
        // adds at 10 s, so data_0005.json is the last.
        using var data = JsonDocument.Parse(File.ReadAllText(Path.Combine(folder, "data_0005.json")));
        // In the export the technique's damage is the game's figure again, with the status share
        // added back.
        Assert.Equal(Host.Bolt.DealtDamage, data.RootElement.GetProperty("EquippedTech")[0].GetProperty("DealtDamage").GetSingle());
    }

    [Fact]
    public void EndScreen_TicksOnceMoreAndLogsTheDamageCheck()
    {
        Host.StartRun();
        Host.Play(3f);
        Host.Menu.PreShow();
        // The end screen adds a sample at the current 3 s, off the two-second step.
        Assert.Equal(3f, Run.Last!.Time);
        // The four parts add up as 240 + 60 + 30 + 8 = 338, the same as the game's total.
        Assert.Contains("[RunStats] Contrôle des dégâts : techniques 240, équipements et compétences 60, ruée 30, états 8 ; " +
                        "somme affichée 338, total du jeu 338.", Log.ToString());
    }

    [Fact]
    public void EndScreen_ExportsTheRunOnce_AndSaysWhere()
    {
        Host.StartRun();
        Host.Play(5f);
        Host.Menu.PreShow();
        // Hiding and showing the end screen again in the same run must not export a second time.
        Host.Menu.PostHide();
        Host.Menu.PreShow();
        var folder = ExportFolder();
        // A 5 s run yields samples at 0.5, 2.5 and 4.5 s plus the end-screen one at 5 s, hence
        // four numbered files beside RunData.json.
        Assert.Equal(new[] { "RunData.json", "data_0000.json", "data_0001.json", "data_0002.json", "data_0003.json" },
            Directory.GetFiles(folder).Select(Path.GetFileName).Order(StringComparer.Ordinal));
        Assert.Single(Log.ToString().Split('\n'), l => l == "[RunStats] Relevés exportés : " + folder);
        using var run = JsonDocument.Parse(File.ReadAllText(Path.Combine(folder, "RunData.json")));
        Assert.Equal("Caverns", run.RootElement.GetProperty("Stage").GetString());
    }

    [Fact]
    public void Window_OpensFromItsToggle_RanksRowsAndClosesByButtonOrEscape()
    {
        Host.LoadScene();
        Host.StartRun();
        Host.Play(10f);
        Host.Menu.PreShow();
        Host.Frame(0f);
        // Before the toggle is clicked only its own label is on screen.
        Assert.Equal(new[] { "Detailed statistics" }, Host.Screen());
        Host.Click("Detailed statistics");
        Host.Frame(0f);
        var screen = Host.Screen();
        // 1,300 damage over 10 s gives 130/s.
        Assert.Equal(new[] { "Sparkit — Crystal Caverns", "00:10 · 35 enemies defeated · 1,300 damage (130/s) · 60 m walked" },
            screen.Skip(1).Take(2));
        // Shares are of the 1,300 total: 800 is 61.5 %, shown as 62 %, and 200 is 15.4 %, shown as
        // 15 %.
        Assert.Equal(new[] { "Spark Bolt lv. 2", "800  (62 %)", "Iron Shield (gear)", "200  (15 %)" }, screen.SkipWhile(t => t != "00:10").Skip(1).Take(4));
        // Spark Surge learned at 6.5 s and Spark Bolt levelled at 10 s each mark two columns.
        var chart = Assert.Single(Resources.FindObjectsOfTypeAll<RawImage>(), i => i.texture != null).texture.GetPixels32();
        // Rows are 820 pixels wide, so the count starts at row 239 and takes in only the rows from
        // there on.
        Assert.Equal(4, chart.Skip(239 * 820).Count(c => c.Equals(Chart.TechMark)));
        // The X button closes the window and leaves the toggle alone on screen.
        Host.Click("X");
        Host.Frame(0f);
        Assert.Equal(new[] { "Detailed statistics" }, Host.Screen());
        Host.Click("Detailed statistics");
        Host.Frame(0f);
        Host.Press(KeyCode.Escape);
        Host.Frame(0f);
        Assert.Equal(new[] { "Detailed statistics" }, Host.Screen());
        // Once the end screen is hidden the toggle goes too.
        Host.Menu.PostHide();
        Host.Frame(0f);
        Assert.Empty(Host.Screen());
    }

    [Fact]
    public void DevEntry_StartsAtItsReleaseValue_WhateverThePreferenceFileHeld()
    {
        var category = MelonPreferences.CreateCategory("SwarmKit_Tests");
        category.CreateEntry("Verbose", false).Value = true;
        // The stored true is not used: the dev entry comes back false.
        Assert.False(category.CreateDevEntry("Verbose", true, false).Value);
        category.CreateEntry("Level", 1).Value = 9;
        // Level held 9 in the file, yet the dev entry gives 3, the value passed in.
        Assert.Equal(3, category.CreateDevEntry("Level", 3).Value);
    }
}
