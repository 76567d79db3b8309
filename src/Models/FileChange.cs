namespace RalneRex.Models;

/// <summary>One key set to a value: a dotted path in a YAML file, a key=value line otherwise.</summary>
public record FileChange(string Key, string Value);
