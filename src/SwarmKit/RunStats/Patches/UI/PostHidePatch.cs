/*
 * Calls RunStatsMod.EndScreenHidden once the end-of-run menu's PostHide has returned, the
 * counterpart of the PreShow hook.
 */
namespace SwarmKit.RunStats.Patches.UI;

using System;
using HarmonyLib;
using Il2CppContent.UI.Menus.EndOfTheRun.Scripts;
using SwarmKit.Services;

// Tells the mod when the end-of-run screen has closed.
[HarmonyPatch(typeof(EndOfTheRunMenu), nameof(EndOfTheRunMenu.PostHide))]
internal static class PostHidePatch
{
    private static void Postfix()
    {
        // Logged rather than thrown, so a fault here never escapes into the menu's hide.
        try { RunStatsMod.EndScreenHidden(); }
        catch (Exception exception) { SwarmKitLog.Error("EndOfTheRunMenu.PostHide (postfix)", exception); }
    }
}
