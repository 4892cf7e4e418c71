/*
 * Postfix on RunStatsService.StartRun that hands the run's stage to every SwarmKit mod once the
 * game has started the run.
 */
namespace SwarmKit.Patches;

using System;
using HarmonyLib;
using Il2CppContent.Scripts.Data_Management.Stages;
using Il2CppContent.Scripts.Zenject.Services.RunStats;
using SwarmKit.Services;

// Tells the mods when a run starts.
[HarmonyPatch(typeof(RunStatsService), nameof(RunStatsService.StartRun))]
internal static class RunStartPatch
{
    private static void Postfix(StageSo stage)
    {
        // Logged, not rethrown, so a failure never breaks the game's run start.
        try { SwarmKitMod.RunStarted(stage); }
        catch (Exception exception) { SwarmKitLog.Error("RunStatsService.StartRun (postfix)", exception); }
    }
}
