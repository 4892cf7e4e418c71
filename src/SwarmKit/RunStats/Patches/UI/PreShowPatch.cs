/*
 * Harmony postfix on PreShow that runs RunStatsMod.EndScreenShown after the menu's own method
 * returns, paired with EndScreenHidden on PostHide.
 */
namespace SwarmKit.RunStats.Patches.UI;

using System;
using HarmonyLib;
using Il2CppContent.UI.Menus.EndOfTheRun.Scripts;
using SwarmKit.Services;

// Tells the mod when the end-of-run screen starts opening.
[HarmonyPatch(typeof(EndOfTheRunMenu), nameof(EndOfTheRunMenu.PreShow))]
internal static class PreShowPatch
{
    private static void Postfix()
    {
        // Logged, not rethrown, so a failure never breaks opening the menu.
        try { RunStatsMod.EndScreenShown(); }
        catch (Exception exception) { SwarmKitLog.Error("EndOfTheRunMenu.PreShow (postfix)", exception); }
    }
}
