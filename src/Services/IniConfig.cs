using System.Text.RegularExpressions;

namespace RalneRex.Services;

/// <summary>INI files such as wifibroadcast.cfg: "key = value" lines under [section]; values may be quoted with '.</summary>
public static class IniConfig
{
    private static Regex Line(string section, string key) =>
        new($@"(^\[{Regex.Escape(section)}\][^\[]*?^\s*{Regex.Escape(key)}\s*=\s*)('?)([^'\n]*)\2", RegexOptions.Multiline);

    public static string? Get(string text, string section, string key)
    {
        var match = Line(section, key).Match(text);
        return match.Success ? match.Groups[3].Value.Trim() : null;
    }

    /// <summary>Sets the value in place, keeping its quotes; null leaves the file as it is.</summary>
    public static string Set(string text, string section, string key, string? value) =>
        value == null ? text : Line(section, key).Replace(text, match => match.Groups[1].Value + match.Groups[2].Value + value + match.Groups[2].Value, 1);
}
