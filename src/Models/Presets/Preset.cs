using System.Collections.Generic;
using System.IO;
using System.Linq;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;

namespace RalneRex.Models.Presets;

/// <summary>A preset: a folder holding preset-config.yaml and the additional files it uploads.</summary>
public class Preset
{
    private static readonly IDeserializer Deserializer = new DeserializerBuilder()
        .WithNamingConvention(UnderscoredNamingConvention.Instance).IgnoreUnmatchedProperties().Build();

    public string Name { get; set; } = "";
    public string Author { get; set; } = "";
    public string Description { get; set; } = "";
    public string Category { get; set; } = "";
    public string Status { get; set; } = "";
    public List<string> Tags { get; set; } = [];

    /// <summary>preset-config.yaml's "files": file name, then key and value.</summary>
    public Dictionary<string, Dictionary<string, string>> Files { get; set; } = [];

    /// <summary>Remote paths; the file of the same name in the preset's folder is uploaded there.</summary>
    public List<string> AdditionalFiles { get; set; } = [];

    [YamlIgnore] public List<FileModification> FileModifications { get; private set; } = [];
    [YamlIgnore] public string FolderPath { get; private set; } = "";

    public static Preset Load(string folder)
    {
        var preset = Deserializer.Deserialize<Preset>(File.ReadAllText(Path.Combine(folder, "preset-config.yaml")));
        preset.FolderPath = folder;
        preset.FileModifications = preset.Files.Select(file => new FileModification(file.Key,
            file.Value.Select(change => new FileChange(change.Key, change.Value)).ToList())).ToList();
        return preset;
    }
}
