/*
 * Localization term keys for the game's names, in its own "Section/PREFIX_000" form, and the
 * glossary entry that names each status condition.
 */
namespace SwarmKit.Data.Services;

internal static class GameTerms
{
    /// <summary>
    /// Glossary id per StatusConditionSo.StatusConditionType name.
    /// </summary>
    public static readonly IReadOnlyDictionary<string, int> StatusGlossaryIds = new Dictionary<string, int>
    {
        ["Burned"] = 1, ["Poisoned"] = 2, ["Frozen"] = 3,
    };

    public static string TemName(int id) => $"Tems/TEM_{id:000}";

    public static string GearName(int id) => $"Gears/GEAR_{id:000}";

    public static string GlossaryName(int id) => $"Glossary/GLOSSARY_{id:000}";
}
