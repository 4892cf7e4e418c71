/*
 * Stand-in for I2 Localization as the game carries it: language sources holding languages and
 * terms, one translation per language, and the look-up of a term in the current language.
 */
namespace Il2CppI2.Loc;

public static class LocalizationManager
{
    public static Il2CppSystem.Collections.Generic.List<LanguageSourceData> Sources { get; } = new();
    public static string CurrentLanguage { get; set; } = "English";

    // Finds the term's text in the current language in the first source that has one.
    public static bool TryGetTranslation(string term, out string translation)
    {
        for (var i = 0; i < Sources.Count; i++)
        {
            var source = Sources[i];
            var language = source.GetLanguageIndex(CurrentLanguage);
            translation = language < 0 ? null : source.GetTermData(term)?.Languages[language];
            if (!string.IsNullOrEmpty(translation)) return true;
        }
        translation = null;
        return false;
    }
}

public sealed class LanguageSourceData
{
    private readonly List<TermData> _terms = new();

    public Il2CppSystem.Collections.Generic.List<LanguageData> mLanguages = new();

    public int GetLanguageIndex(string language)
    {
        for (var i = 0; i < mLanguages.Count; i++) if (mLanguages[i].Name == language) return i;
        return -1;
    }

    public TermData GetTermData(string term) => _terms.FirstOrDefault(t => t.Term == term);

    public bool ContainsTerm(string term) => GetTermData(term) != null;

    public TermData AddTerm(string term)
    {
        var data = new TermData { Term = term, Languages = new string[mLanguages.Count] };
        _terms.Add(data);
        return data;
    }
}

public sealed class LanguageData
{
    public string Name;
}

public sealed class TermData
{
    public string Term;
    public string[] Languages;

    public void SetTranslation(int index, string translation) => Languages[index] = translation;
}
