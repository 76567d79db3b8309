using System.Linq;

namespace RalneRex.Services;

/// <summary>Files of key=value lines (wfb.conf, telemetry.conf); comments and other lines are kept.</summary>
public static class KeyValueConfig
{
    public static string? Get(string text, string key) =>
        text.Split('\n').Select(line => line.Trim()).FirstOrDefault(line => line.StartsWith(key + "="))?[(key.Length + 1)..];

    /// <summary>Replaces each key's line, appends a missing key, and skips null values.</summary>
    public static string Set(string text, params (string Key, string? Value)[] values)
    {
        var lines = text.TrimEnd('\n').Split('\n').ToList();
        foreach (var (key, value) in values.Where(pair => pair.Value != null))
        {
            var index = lines.FindIndex(line => line.Trim().StartsWith(key + "="));
            if (index < 0) lines.Add($"{key}={value}");
            else lines[index] = $"{key}={value}";
        }
        return string.Join('\n', lines) + "\n";
    }

    public static string Remove(string text, string key) =>
        string.Join('\n', text.Split('\n').Where(line => !line.Trim().StartsWith(key + "=")));
}
