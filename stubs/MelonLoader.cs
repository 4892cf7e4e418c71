/*
 * Stand-in for MelonLoader, the host that loads the mod: the MelonInfo registration, the MelonMod
 * lifecycle that the host calls, loggers that write to the console, and preferences kept in memory.
 * A category or entry created again is the one already there, with the value it holds, as when
 * MelonLoader has read it from the preference file.
 */
namespace MelonLoader;

[AttributeUsage(AttributeTargets.Assembly)]
public sealed class MelonInfoAttribute : Attribute
{
    public MelonInfoAttribute(Type type, string name, string version, string author) =>
        (SystemType, Name, Version, Author) = (type, name, version, author);

    public Type SystemType { get; }
    public string Name { get; }
    public string Version { get; }
    public string Author { get; }
}

public abstract class MelonMod
{
    protected MelonMod() =>
        LoggerInstance = new(GetType().Assembly.GetCustomAttributes(typeof(MelonInfoAttribute), false)
            .OfType<MelonInfoAttribute>().FirstOrDefault()?.Name ?? GetType().Name);

    public MelonLogger.Instance LoggerInstance { get; }

    public virtual void OnInitializeMelon() { }
    public virtual void OnUpdate() { }
    public virtual void OnSceneWasLoaded(int buildIndex, string sceneName) { }
    public virtual void OnDeinitializeMelon() { }
}

public static class MelonLogger
{
    public static void Warning(string text) => Write(null, "Warning", text);
    public static void Error(string text) => Write(null, "Error", text);

    internal static void Write(string name, string level, string text) =>
        Console.WriteLine((name == null ? "" : $"[{name}] ") + (level == null ? "" : $"[{level}] ") + text);

    public sealed class Instance
    {
        private readonly string _name;

        public Instance(string name) => _name = name;

        public void Msg(string text) => Write(_name, null, text);
        public void Warning(string text) => Write(_name, "Warning", text);
    }
}

public static class MelonDebug
{
    /// <summary>
    /// This stub writes every debug message, whereas MelonLoader writes MelonDebug messages only
    /// when it runs in debug mode.
    /// </summary>
    public static void Msg(string text) => MelonLogger.Write(null, "Debug", text);
}

public static class MelonPreferences
{
    private static readonly List<MelonPreferences_Category> _categories = new();

    public static MelonPreferences_Category CreateCategory(string identifier, string displayName = null)
    {
        var category = _categories.FirstOrDefault(c => c.Identifier == identifier);
        if (category == null) _categories.Add(category = new(identifier, displayName));
        return category;
    }
}

public sealed class MelonPreferences_Category
{
    internal MelonPreferences_Category(string identifier, string displayName) =>
        (Identifier, DisplayName) = (identifier, displayName);

    public string Identifier { get; }
    public string DisplayName { get; }
    public List<MelonPreferences_Entry> Entries { get; } = new();

    /// <summary>
    /// This stub ignores isHidden and dontSaveDefault; MelonLoader keeps both on the entry it
    /// creates.
    /// </summary>
    public MelonPreferences_Entry<T> CreateEntry<T>(string identifier, T defaultValue, string displayName = null,
                                                    string description = null, bool isHidden = false, bool dontSaveDefault = false)
    {
        if (Entries.FirstOrDefault(e => e.Identifier == identifier) is MelonPreferences_Entry<T> stored) return stored;
        var entry = new MelonPreferences_Entry<T>
        {
            Category = this, Identifier = identifier, DisplayName = displayName, Description = description, Value = defaultValue
        };
        Entries.Add(entry);
        return entry;
    }
}

public class MelonPreferences_Entry
{
    public MelonPreferences_Category Category { get; internal set; }
    public string Identifier { get; internal set; }
    public string DisplayName { get; internal set; }
    public string Description { get; internal set; }
}

public sealed class MelonPreferences_Entry<T> : MelonPreferences_Entry
{
    public T Value { get; set; }
}
