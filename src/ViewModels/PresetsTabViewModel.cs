/*
 * Backs the Presets tab. It loads every preset folder under the app's presets folder, builds the
 * filter choices from them, and keeps FilteredPresets in step with the search text and the four
 * filter selections. Fetching overwrites the local files with those from a downloaded zip archive,
 * then reloads. Applying a preset edits files under /etc on the device, uploads its extra files
 * and restarts the services behind the edited files.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Avalonia.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RalneRex.Models.Presets;
using RalneRex.Services;
using RalneRex.Views;

namespace RalneRex.ViewModels;

/// <summary>The Presets tab: the presets in the local presets/ folder, their filters, and applying one to the camera.</summary>
public partial class PresetsTabViewModel : DeviceTabViewModel
{
    // The service each preset file's change needs restarted.
    private static readonly Dictionary<string, string> Restarts = new()
    {
        ["majestic.yaml"] = "killall -HUP majestic",
        ["wfb.conf"] = "wifibroadcast restart",
        ["telemetry.conf"] = "telemetry restart",
    };

    /// <summary>
    /// Every loaded preset, sorted by name; FilteredPresets is the shown subset, rebuilt from this
    /// list on each filter change.
    /// </summary>
    private List<Preset> presets = [];

    public ObservableCollection<Preset> FilteredPresets { get; } = [];
    public ObservableCollection<string> Categories { get; } = [];
    public ObservableCollection<string> Tags { get; } = [];
    public ObservableCollection<string> Authors { get; } = [];
    public ObservableCollection<string> StatusOptions { get; } = [];

    [ObservableProperty] private string searchQuery = "";
    [ObservableProperty] private string? selectedCategory;
    [ObservableProperty] private string? selectedTag;
    [ObservableProperty] private string? selectedAuthor;
    [ObservableProperty] private string? selectedStatus;
    [ObservableProperty] private Preset? selectedPreset;

    private static string PresetsFolder => AppData.PathOf("presets");

    public PresetsTabViewModel(DeviceConnection device, StatusBarViewModel statusBar) : base(device, statusBar) =>
        LoadLocalPresets();

    private void LoadLocalPresets()
    {
        // PathOf creates only the folders above presets, so the presets folder itself is created
        // here before it is listed.
        Directory.CreateDirectory(PresetsFolder);
        presets = Directory.GetDirectories(PresetsFolder)
            .Where(folder => File.Exists(Path.Combine(folder, "preset-config.yaml")))
            .Select(Preset.Load).OrderBy(preset => preset.Name).ToList();
        Fill(Categories, presets.Select(preset => preset.Category));
        Fill(Tags, presets.SelectMany(preset => preset.Tags));
        Fill(Authors, presets.Select(preset => preset.Author));
        Fill(StatusOptions, presets.Select(preset => preset.Status));
        ApplyFilters();
    }

    private static void Fill(ObservableCollection<string> list, IEnumerable<string> values)
    {
        list.Clear();
        // Empty values are dropped and duplicates merged, so each filter lists every distinct
        // non-empty value once, in order.
        foreach (var value in values.Where(value => value != "").Distinct().Order())
            list.Add(value);
    }

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        // Any change to the search text or to a filter selection rebuilds the list; other
        // properties, such as SelectedPreset, do not.
        if (e.PropertyName is nameof(SearchQuery) or nameof(SelectedCategory) or nameof(SelectedTag)
            or nameof(SelectedAuthor) or nameof(SelectedStatus))
            ApplyFilters();
    }

    private void ApplyFilters()
    {
        FilteredPresets.Clear();
        // An empty search matches every preset, since Contains("") is true; a null selection turns
        // that filter off, and a preset is kept only if it passes all five checks.
        foreach (var preset in presets.Where(preset =>
                     (preset.Name.Contains(SearchQuery, StringComparison.OrdinalIgnoreCase)
                      || preset.Description.Contains(SearchQuery, StringComparison.OrdinalIgnoreCase))
                     && (SelectedCategory == null || preset.Category == SelectedCategory)
                     && (SelectedTag == null || preset.Tags.Contains(SelectedTag))
                     && (SelectedAuthor == null || preset.Author == SelectedAuthor)
                     && (SelectedStatus == null || preset.Status == SelectedStatus)))
            FilteredPresets.Add(preset);
    }

    [RelayCommand]
    private void ClearFilters()
    {
        SearchQuery = "";
        (SelectedCategory, SelectedTag, SelectedAuthor, SelectedStatus) = (null, null, null, null);
    }

    /// <summary>Downloads the presets repository's zip archive and extracts its presets/&lt;name&gt;/ folders.</summary>
    [RelayCommand]
    private async Task FetchPresetsAsync()
    {
        try
        {
            // The environment variable takes precedence over appsettings.json beside the
            // executable; any failure in reading either, downloading or extracting ends in the
            // catch below.
            var url = Environment.GetEnvironmentVariable("PresetsArchiveUrl")
                      ?? JsonNode.Parse(await File.ReadAllTextAsync(Path.Combine(AppContext.BaseDirectory, "appsettings.json")))?["PresetsArchiveUrl"]?.GetValue<string>();
            using var http = new HttpClient();
            using var archive = new ZipArchive(new MemoryStream(await http.GetByteArrayAsync(url)));
            // Entries with an empty Name are folder entries and carry no file.
            foreach (var entry in archive.Entries.Where(entry => entry.Name != ""))
            {
                var parts = entry.FullName.Split('/');
                var index = Array.IndexOf(parts, "presets");
                if (index < 0 || parts.Length < index + 3) continue;
                var target = Path.Combine([PresetsFolder, .. parts[(index + 1)..]]);
                Directory.CreateDirectory(Path.GetDirectoryName(target)!);
                entry.ExtractToFile(target, overwrite: true);
            }
            LoadLocalPresets();
            StatusBar.LastMessage = $"Presets updated: {presets.Count} presets";
        }
        catch (Exception e)
        {
            StatusBar.LastMessage = "Presets update failed: " + e.Message;
        }
    }

    /// <summary>Opens a window with the preset's details.</summary>
    public void ShowPresetDetails(Preset? preset)
    {
        // The window's view gets this whole view model as its data context, with SelectedPreset
        // already set to the chosen preset; the window is not modal.
        SelectedPreset = preset;
        new Window
        {
            Title = preset?.Name,
            Width = 500,
            Height = 600,
            Content = new PresetDetailsView { DataContext = this },
        }.Show();
    }

    /// <summary>Sets each change of the preset in its file on the camera, uploads its additional files and
    /// restarts the services whose files changed.</summary>
    public Task ApplyPresetAsync(Preset? preset) => preset == null ? Task.CompletedTask : RunAsync(async () =>
    {
        foreach (var file in preset.FileModifications)
        {
            var changes = file.ChangesCollection.Select(change => (change.Key, (string?)change.Value)).ToArray();
            // Files ending in .yaml are changed through dotted paths, and all others as key=value
            // lines; each file is read, edited and written back in turn.
            await Device.EditTextAsync("/etc/" + file.FileName, text =>
                file.FileName.EndsWith(".yaml") ? YamlConfig.Set(text, changes) : KeyValueConfig.Set(text, changes));
        }
        foreach (var remote in preset.AdditionalFiles)
            await Device.UploadAsync(remote, await File.ReadAllBytesAsync(Path.Combine(preset.FolderPath, Path.GetFileName(remote))));
        // Restarts come after all edits and uploads, and files with no entry in Restarts get no
        // restart; the first failure stops the remaining steps and is reported by RunAsync.
        foreach (var file in preset.FileModifications.Where(file => Restarts.ContainsKey(file.FileName)))
            await Device.RunAsync(Restarts[file.FileName]);
        return $"Preset {preset.Name} applied";
    });
}
