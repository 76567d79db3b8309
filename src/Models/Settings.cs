using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using RalneRex.Services;

namespace RalneRex.Models;

/// <summary>settings.json in the app's data folder: the last connection and the known device IPs.</summary>
public class Settings
{
    public string IpAddress { get; set; } = "";
    public int Port { get; set; } = 22;
    public DeviceType DeviceType { get; set; }
    public List<string> Devices { get; set; } = [];

    private static string FilePath => AppData.PathOf("settings.json");

    public static Settings Load() =>
        File.Exists(FilePath) ? JsonSerializer.Deserialize<Settings>(File.ReadAllText(FilePath)) ?? new() : new();

    public void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(this));
}
