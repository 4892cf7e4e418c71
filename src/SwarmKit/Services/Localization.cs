/*
 * Reads the game's translations: a term in the current language, with a fallback where the game
 * has no text for it, and the current language's name. LocalizedTexts picks between the mod's own
 * English and French texts.
 */
using Il2CppI2.Loc;

namespace SwarmKit.Services;

internal static class Localization
{
    // The language's name, such as "French" or "Chinese (Simplified)".
    public static string CurrentLanguage => LocalizationManager.CurrentLanguage ?? "";

    public static string Get(string term, string fallback) =>
        LocalizationManager.TryGetTranslation(term, out var text) && !string.IsNullOrEmpty(text) ? text : fallback;
}

internal static class LocalizedTexts
{
    // Only a language named French gets the French text, as in PreferenceTexts.
    public static string Pick(string english, string french) => Localization.CurrentLanguage == "French" ? french : english;
}
