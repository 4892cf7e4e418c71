/*
 * The mods' log, through MelonLoader's: errors with the place they came from, warnings, and debug
 * lines that MelonLoader shows in its debug mode.
 */
using MelonLoader;

namespace SwarmKit.Services;

internal static class SwarmKitLog
{
    public static void Error(string context, Exception exception) => MelonLogger.Error($"{context} : {exception}");

    public static void Warn(string text) => MelonLogger.Warning(text);

    public static void Debug(string text) => MelonDebug.Msg(text);
}
