/*
 * Plays MelonLoader's and the game's part, so that the mod runs here: a small game of its own
 * making (two languages, a stage, a local player with techniques, a gear, a skill, a glitch, kills
 * and a burn), the mod loaded as MelonLoader loads it, and the frames, scene loads, run start and
 * end-of-run menu that the game gives it.
 */
using System.Reflection;
using HarmonyLib;
using Il2CppContent.Scripts.Data_Management.Perks.Gears;
using Il2CppContent.Scripts.Data_Management.Perks.Techniques;
using Il2CppContent.Scripts.Data_Management.Recipes;
using Il2CppContent.Scripts.Data_Management.Stages;
using Il2CppContent.Scripts.Data_Management.StatusConditions;
using Il2CppContent.Scripts.Data_Management.Tems;
using Il2CppContent.Scripts.Instances.Entities.Allies.Players;
using Il2CppContent.Scripts.StatusConditions;
using Il2CppContent.Scripts.Utils;
using Il2CppContent.Scripts.Zenject.Services.Players;
using Il2CppContent.Scripts.Zenject.Services.RunStats;
using Il2CppContent.Scripts.Zenject.Systems.Perks.Systems;
using Il2CppContent.UI.Menus.EndOfTheRun.Scripts;
using Il2CppI2.Loc;
using Il2CppTMPro;
using Il2CppZenject;
using MelonLoader;
using UnityEngine;
using UnityEngine.UI;

namespace RunStats.Example;

public sealed class Host
{
    public const float FrameTime = 0.5f;

    public readonly StageSo Stage = new() { stageName = StageSo.StageEnum.Caverns };
    public readonly RunStatsService Stats = new();
    public readonly PlayersService Players = new();
    public readonly EndOfTheRunMenu Menu = new();
    public readonly Player Player = new() { Tem = new TemSo { Name = "Sparkit" } };
    public readonly PerkModel Bolt = Perk(new PlayerTechSo { ID = 1 }, 1, "Spark Bolt", 1);
    public readonly PerkModel Tide = Perk(new PlayerTechSo { ID = 2 }, 2, "Tide", 0);
    public readonly PerkModel Surge = Perk(new PlayerTechSo { ID = 4 }, 4, "Spark Surge", 0);
    public readonly PerkModel Shield = Perk(new GearSo(), 5, "Shield", 1);
    public readonly PerkModel Focus = Perk(null, 7, "Focus", 1);
    public readonly PerkModel Haste = Perk(null, 9, "Haste", 1);
    public readonly StatusCondition Burn;
    public readonly LanguageSourceData Texts = new();
    public MelonMod Mod;
    private Harmony _harmony;

    public Host()
    {
        Time.unscaledTime = 0f;
        foreach (var name in new[] { "English", "French" }) Texts.mLanguages.Add(new LanguageData { Name = name });
        Term("PlayerTech/PTECH_001", "Spark Bolt", "Éclair");
        Term("PlayerTech/PTECH_004", "Spark Surge", "Surtension");
        Term("Gears/GEAR_005", "Iron Shield", "Bouclier de fer");
        Term("Stages/STAGE_02", "Crystal Caverns", "Cavernes de cristal");
        Term("Tems/TEM_012", "Sparkit", "Sparkit");
        Term("Tems/TEM_030", "Pebblor", "Caillou");
        Term("Types/TYPE_003", "Water", "Eau");
        Term("Glossary/GLOSSARY_001", "[b]Burn[/b]", "[b]Brûlure[/b]");
        LocalizationManager.Sources.Clear();
        LocalizationManager.Sources.Add(Texts);
        LocalizationManager.CurrentLanguage = "English";

        new EnemySo { ID = 12, temEnum = TemEnumHandler.TemEnum.Sparkit, Name = "Sparkit" }.name = "Sparkit";
        new EnemySo { ID = 30, temEnum = TemEnumHandler.TemEnum.Pebblor, Name = "Pebblor" }.name = "Pebblor";
        // Spark Surge is Spark Bolt's synergy, so the window adds the two up.
        new RecipeSo { synergyTech = Surge.PerkSo, baseTech = Bolt.PerkSo };

        var stats = Player.StatsController.ModifiedStats;
        foreach (var tech in new[] { Bolt, Tide, Surge }) stats.AllTechs.Add(tech);
        stats.EquippedGears.Add(Shield);
        stats.EquippedSkills.Add(Focus);
        stats.EquippedGlitches.Add(Haste);
        Burn = new StatusCondition { statusType = StatusConditionSo.StatusConditionType.Burned, sourcePerk = Bolt };

        ProjectContext.Instance.Container.BindInstance(Stats);
        ProjectContext.Instance.Container.BindInstance(Players);
    }

    /// <summary>
    /// Loads the mod as MelonLoader does: the type named by the assembly's MelonInfo, the
    /// assembly's Harmony patches, then OnInitializeMelon.
    /// </summary>
    public void Load(Assembly assembly)
    {
        var info = assembly.GetCustomAttribute<MelonInfoAttribute>();
        Mod = (MelonMod)Activator.CreateInstance(info.SystemType);
        _harmony = new Harmony(info.Name);
        _harmony.PatchAll(assembly);
        Mod.OnInitializeMelon();
    }

    public void LoadScene(int buildIndex = 1) => Mod.OnSceneWasLoaded(buildIndex, "Board");

    public void StartRun()
    {
        Players.Players.Clear();
        Players.Players.Add(Player);
        Players.LocalPlayer = Player;
        Stats.StartRun(Stage);
    }

    public void Frame(float seconds = FrameTime)
    {
        Time.unscaledTime += seconds;
        Mod.OnUpdate();
        Input.KeysDown.Clear();
    }

    /// <summary>
    /// Plays the run for some seconds of frames: damage, kills and distance grow each frame, the
    /// burn hits every 2 s, Spark Surge is learned at 6 s and Spark Bolt levelled at 10 s, and the
    /// Haste glitch is lost at 8 s.
    /// </summary>
    public void Play(float seconds)
    {
        for (var left = seconds; left > 0; left -= FrameTime)
        {
            Player.timeAlive += FrameTime;
            Player.walkedDistance += 3f;
            Bolt.DealtDamage += 40f;
            Bolt.Uses++;
            Bolt.GlobalTime += FrameTime;
            Shield.DealtDamage += 10f;
            Shield.BlockedDamage += 6f;
            Focus.HealedAmount += 2f;
            Stats._dashedAmount++;
            Stats._dashedDamageDealt += 5f;
            if (Surge.Level > 0) Surge.DealtDamage += 20f;
            if (Player.timeAlive % 2f == 0f) Burn.AddDamageToTech(8f);
            if (Player.timeAlive == 6f) Surge.Level = 1;
            if (Player.timeAlive == 8f) Player.StatsController.ModifiedStats.EquippedGlitches.Remove(Haste);
            if (Player.timeAlive == 10f) Bolt.Level = 2;
            var kills = (int)(Player.timeAlive / FrameTime);
            Player.DefeatedEnemies[12] = kills;
            Player.DefeatedEnemies[12003] = kills / 2;
            Player.DefeatedEnemies[30] = kills / 4;
            Player.dealtDamage = Bolt.DealtDamage + Surge.DealtDamage + Shield.DealtDamage + Stats._dashedDamageDealt;
            Frame();
        }
    }

    /// <summary>
    /// Presses a button by its label, as a click on it would.
    /// </summary>
    public void Click(string label) =>
        Resources.FindObjectsOfTypeAll<Button>().Last(b => b.gameObject.name == label).onClick.Invoke();

    public void Press(KeyCode key)
    {
        Input.KeysDown.Add(key);
        Frame(0f);
    }

    /// <summary>
    /// The texts shown on screen, in the order of the hierarchy.
    /// </summary>
    public List<string> Screen()
    {
        var texts = new List<string>();
        foreach (var root in Resources.FindObjectsOfTypeAll<Transform>().Where(t => t.parent == null)) Walk(root, texts);
        return texts;
    }

    public void Shutdown()
    {
        Mod.OnDeinitializeMelon();
        _harmony.UnpatchAll(_harmony.Id);
    }

    private static void Walk(Transform node, List<string> texts)
    {
        if (!node.gameObject.activeSelf) return;
        if (node.GetComponent<TextMeshProUGUI>() is { } label) texts.Add(label.text);
        for (var i = 0; i < node.childCount; i++) Walk(node.GetChild(i), texts);
    }

    private static PerkModel Perk(Il2CppContent.Scripts.Data_Management.Perks.PerkSo descriptor, int id, string name, int level) =>
        new() { PerkSo = descriptor, ID = id, Name = name, Level = level };

    private void Term(string term, string english, string french)
    {
        var data = Texts.AddTerm(term);
        data.SetTranslation(0, english);
        data.SetTranslation(1, french);
    }
}
