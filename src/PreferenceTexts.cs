/*
 * Adds localization terms for a preference category to the game's first language source, keyed
 * under "Mods/" plus the category identifier. Each group, entry name, entry description and the
 * category name becomes one term. The French column gets one text and every other language gets
 * the other. Any exception is logged as a warning and not thrown.
 */
using Il2CppI2.Loc;
using MelonLoader;

/// <summary>
/// Enregistre les termes de traduction d'une catégorie de préférences : le français vient des préférences, les autres langues des textes donnés.
/// </summary>
internal static class PreferenceTexts
{
    public static void Register(MelonPreferences_Category category, string english, System.Collections.Generic.IReadOnlyDictionary<string, (string Name, string Other, string Description)> entries, System.Collections.Generic.IReadOnlyDictionary<string, string> groups = null)
    {
        try
        {
            var sources = LocalizationManager.Sources;
            if (sources == null || sources.Count == 0) { return; }

            var src = sources[0];

            var prefix = "Mods/" + category.Identifier;
            // The category name term is added last, so its presence marks a finished registration.
            // An interrupted one runs again, and Add skips the terms already present.
            if (src.ContainsTerm(prefix + "/Name")) { return; }

            foreach (var (group, title) in groups ?? new System.Collections.Generic.Dictionary<string, string>()) { Add(prefix + "/Group/" + group, group, title, src); }

            foreach (var entry in category.Entries)
            {
                // Entries with no text in the dictionary get no terms.
                if (!entries.TryGetValue(entry.Identifier, out var text)) { continue; }

                Add(prefix + "/" + entry.Identifier + "/Name", text.Name, text.Other, src);
                Add(prefix + "/" + entry.Identifier + "/Description", entry.Description ?? "", text.Description, src);
            }

            Add(prefix + "/Name", category.DisplayName ?? category.Identifier, english, src);
        }
        catch (System.Exception x) { MelonLogger.Warning($"Traductions de '{category.Identifier}' : {x.Message}"); }
    }

    private static void Add(string term, string french, string other, LanguageSourceData src)
    {
        if (src.ContainsTerm(term)) { return; }

        var data = src.AddTerm(term);
        var languages = src.mLanguages;
        // Translation index i matches language i, so only a language named French gets the French
        // text.
        for (var i = 0; i < languages.Count; i++) { data.SetTranslation(i, languages[i].Name == "French" ? french : other); }
    }
}
