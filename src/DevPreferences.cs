/*
 * Extension helpers that create preference entries whose value is pinned to a given release value,
 * not to what was stored earlier.
 */
using MelonLoader;

internal static class DevPreferences
{
    public static MelonPreferences_Entry<T> CreateDevEntry<T>(this MelonPreferences_Category category,
                                                              string identifier, T value, string description = null) =>
        CreateDevEntry(category, identifier, value, value, description);

    public static MelonPreferences_Entry<T> CreateDevEntry<T>(this MelonPreferences_Category category,
                                                              string identifier, T value, T release, string description = null)
    {
        var entry = category.CreateEntry(identifier, release, null, description, true, true);
        // Assigning after creation replaces any value loaded from the preference file, so each
        // launch starts at the release value.
        entry.Value = release;
        return entry;
    }
}
