using System.IO;
using YamlDotNet.RepresentationModel;

namespace RalneRex.Services;

/// <summary>A YAML file such as majestic.yaml, read and written through dotted paths ("video0.size");
/// every other key and section stays as it is.</summary>
public class YamlConfig
{
    private readonly YamlStream stream = new();

    public YamlConfig(string text) => stream.Load(new StringReader(text));

    private YamlMappingNode Root => (YamlMappingNode)stream.Documents[0].RootNode;

    public string? Get(string path)
    {
        YamlNode? node = Root;
        foreach (var part in path.Split('.'))
            if (node is not YamlMappingNode mapping || !mapping.Children.TryGetValue(part, out node))
                return null;
        return (node as YamlScalarNode)?.Value;
    }

    /// <summary>Sets a value, adding the sections and key it lacks; null leaves the document as it is.</summary>
    public void Set(string path, string? value)
    {
        if (value == null) return;
        var parts = path.Split('.');
        var mapping = Root;
        foreach (var part in parts[..^1])
        {
            if (!mapping.Children.TryGetValue(part, out var child))
                mapping.Add(part, child = new YamlMappingNode());
            mapping = (YamlMappingNode)child;
        }
        if (mapping.Children.TryGetValue(parts[^1], out var node) && node is YamlScalarNode scalar)
            scalar.Value = value;
        else
            mapping.Children[new YamlScalarNode(parts[^1])] = new YamlScalarNode(value);
    }

    /// <summary>Sets each dotted path in a YAML text, skipping null values, and returns the new text.</summary>
    public static string Set(string text, params (string Path, string? Value)[] values)
    {
        var yaml = new YamlConfig(text);
        foreach (var (path, value) in values)
            yaml.Set(path, value);
        return yaml.ToString();
    }

    public override string ToString()
    {
        var writer = new StringWriter();
        stream.Save(writer, assignAnchors: false);
        // The emitter ends the document with an explicit "..." marker, which the file never had.
        var text = writer.ToString();
        return text.EndsWith("...\n") ? text[..^4] : text;
    }
}
