/*
 * Holds the mod's version string as a compile-time constant.
 */
namespace SwarmKit;

internal static class BuildStamp
{
    public const string Version = "1.0.0";
}
