/*
 * Extensions for the game's objects: managed copies of its lists and dictionaries, and a destroy
 * that lets a missing Unity object be.
 */
namespace SwarmKit.Services;

internal static class Il2CppExtensions
{
    public static List<T> ToManaged<T>(this Il2CppSystem.Collections.Generic.List<T> list)
    {
        var managed = new List<T>(list.Count);
        for (var i = 0; i < list.Count; i++) managed.Add(list[i]);
        return managed;
    }

    public static Dictionary<TKey, TValue> ToManaged<TKey, TValue>(this Il2CppSystem.Collections.Generic.Dictionary<TKey, TValue> dictionary)
    {
        var managed = new Dictionary<TKey, TValue>();
        foreach (var entry in dictionary) managed[entry.Key] = entry.Value;
        return managed;
    }

    public static void SafeDestroy(this UnityEngine.Object target)
    {
        if (target != null) UnityEngine.Object.Destroy(target);
    }
}
