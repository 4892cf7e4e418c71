/*
 * Writes an object as indented JSON to name.json in a folder, creating the folder first.
 */
using System.Text.Json;

namespace SwarmKit.Services;

internal static class Exporter
{
    private static readonly JsonSerializerOptions _options = new() { WriteIndented = true };

    public static void Write(string folder, string name, object data)
    {
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, name + ".json"), JsonSerializer.Serialize(data, data.GetType(), _options));
    }
}
