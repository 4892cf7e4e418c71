/*
 * Postfix on StatusCondition.AddDamageToTech that hands the condition instance to
 * RunStatsMod.StatusDamage after the original method returns.
 */
namespace SwarmKit.RunStats.Patches.Gameplay;

using System;
using HarmonyLib;
using Il2CppContent.Scripts.StatusConditions;
using SwarmKit.Services;

// Reports damage a status condition deals to an enemy's tech.
[HarmonyPatch(typeof(StatusCondition), nameof(StatusCondition.AddDamageToTech))]
internal static class StatusDamagePatch
{
    /// <summary>
    /// Harmony binds the patched condition to __instance by that exact name, so renaming it breaks
    /// the hook.
    /// </summary>
    private static void Postfix(StatusCondition __instance)
    {
        try { RunStatsMod.StatusDamage(__instance); }
        catch (Exception exception) { SwarmKitLog.Error("StatusCondition.AddDamageToTech (postfix)", exception); }
    }
}
