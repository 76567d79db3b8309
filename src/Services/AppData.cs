using System;
using System.IO;

namespace RalneRex.Services;

/// <summary>The app's own folder under the user's application-data folder.</summary>
public static class AppData
{
    public static string Folder =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "RalneRex");

    /// <summary>The path of a file or folder in the app's folder, creating the folders above it.</summary>
    public static string PathOf(string name)
    {
        var path = Path.Combine(Folder, name);
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        return path;
    }
}
