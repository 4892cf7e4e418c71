/*
 * Records damage and healing over a run and, at the end screen, logs a damage check, exports the
 * records once and shows the statistics window. The static field lets the static hooks reach the
 * single mod instance. A new run resets the recorder with the stage name, each update ticks the
 * recorder and the window, and scene loads hide the window.
 */
using MelonLoader;
using SwarmKit.RunStats.Models;
using SwarmKit.RunStats.Services;

[assembly: MelonInfo(typeof(SwarmKit.RunStats.RunStatsMod), "RunStats", SwarmKit.BuildStamp.Version, "SwarmKit")]

namespace SwarmKit.RunStats;

/// <summary>
/// Relevé de dégâts et de soins par combat ; en fin de combat, affiche la fenêtre des statistiques et exporte les relevés si demandé.
/// </summary>
public sealed class RunStatsMod : SwarmKitMod
{
    private readonly RunRecorder _run = new();
    private static RunStatsMod _instance;

    private StatsWindow _window;
    private MelonPreferences_Entry<bool> _export;
    private bool _exported;

    protected override void OnModInitialize()
    {
        // The static hooks below do nothing until this is set.
        _instance = this;

        var prefs = MelonPreferences.CreateCategory("SwarmKit_RunStats", "Statistiques de partie");

        _export   = prefs.CreateEntry("ExportJson", true,
            description: "Écrit les relevés de chaque partie dans Documents\\TemtemSwarm Modding\\RunStats (lisibles par StatsVisualizer).");

        _window = new(_run);
    }

    protected override void OnModShutdown()
    {
        _window?.Destroy();
    }

    protected override void OnGameReady()
    {
        // Without the entry there is no category to translate.
        if (_export == null) { return; }

        PreferenceTexts.Register(_export.Category, "TorreTor", new System.Collections.Generic.Dictionary<string, (string, string, string)> { ["ExportJson"] = ("Exporter en JSON", "Export to JSON", "Write each run's records to Documents\\TemtemSwarm Modding\\RunStats (readable by StatsVisualizer).") });
    }

    protected override void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene)
    {
        _window?.Hide();
    }

    protected override void OnRunStarted(Il2CppContent.Scripts.Data_Management.Stages.StageSo stage)
    {
        _window?.Hide();
        // Clearing the flag lets the next end screen export this new run.
        _exported = false;
        // A run with no stage is recorded under "?".
        _run.Reset(stage is null ? "?" : stage.stageName.ToString());
    }

    protected override void OnModUpdate()
    {
        _run.Tick();
        _window?.Tick();
    }

    private void OnEndScreen()
    {
        // The recorder ticks one last time before its results are logged and exported.
        _run.Tick(true);

        if (_run.Last != null) { LoggerInstance.Msg(_run.DamageCheck()); }

        // Exports at most once per run even if the end screen shows again, and only when there are
        // snapshots.
        if (_export?.Value == true && !_exported && _run.Snapshots.Count > 0)
        {
            // The flag is set before exporting, so a failed export is not retried on a later
            // showing.
            _exported = true;

            try { LoggerInstance.Msg("Relevés exportés : " + _run.Export()); }
            catch (System.Exception x) { LoggerInstance.Warning($"Export des relevés impossible : {x.Message}"); }
        }

        _window?.Show();
    }

    internal static void EndScreenShown() { _instance?.OnEndScreen(); }

    internal static void EndScreenHidden() { _instance?._window?.Hide(); }

    internal static void StatusDamage(Il2CppContent.Scripts.StatusConditions.StatusCondition condition)
    {
        _instance?._run.OnStatusDamage(condition);
    }
}
