/*
 * Backs the Camera tab with combo lists of allowed values and one property per majestic.yaml
 * setting. A table, Fields, pairs each YAML dotted path with a getter and a setter. LoadAsync
 * reads the file over the shared connection and pushes each path's value through its setter. The
 * save command reads the file again, writes each getter's value into it, uploads it and then
 * signals majestic. Results and errors go to the status bar through the base class's RunAsync.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RalneRex.Services;

namespace RalneRex.ViewModels;

/// <summary>The Camera tab: the streamer's settings in /etc/majestic.yaml.</summary>
public partial class CameraSettingsTabViewModel : DeviceTabViewModel
{
    private const string MajesticYaml = "/etc/majestic.yaml";

    /// <summary>
    /// Fixed choices for the combo boxes; the chosen strings are written to the file exactly as
    /// they appear here, e.g. "1920x1080" for video0.size.
    /// </summary>
    public string[] ResolutionItems { get; } = ["1280x720", "1920x1080", "2304x1296", "2560x1440", "3840x2160"];
    public string[] FpsItems { get; } = ["20", "25", "30", "50", "60", "90", "120"];
    public string[] CodecItems { get; } = ["h264", "h265"];
    public string[] BitrateItems { get; } = ["1024", "2048", "3072", "4096", "6144", "8192", "10240", "12288", "16384", "20480"];
    public string[] ExposureItems { get; } = ["5", "8", "10", "12", "16", "20", "33"];
    /// <summary>
    /// Numbers(0, 100) gives the 101 strings "0" to "100".
    /// </summary>
    public string[] ContrastItems { get; } = Numbers(0, 100);
    public string[] HueItems { get; } = Numbers(0, 100);
    public string[] SaturationItems { get; } = Numbers(0, 100);
    public string[] LuminanceItems { get; } = Numbers(0, 100);
    public string[] FpvNoiseLevelItems { get; } = Numbers(0, 2);
    public string[] FpvRoiQpItems { get; } = Numbers(0, 30);
    public string[] FpvRefEnhanceItems { get; } = Numbers(0, 9);
    /// <summary>
    /// Offered as strings because these two keys are string fields in Fields, unlike the bool check
    /// boxes below.
    /// </summary>
    public string[] FpvRefPredItems { get; } = ["true", "false"];
    public string[] FpvIntraLineItems { get; } = Numbers(0, 10);
    public string[] FpvIntraQpItems { get; } = ["true", "false"];

    /// <summary>
    /// Null means the key was missing or was not a scalar when loaded; saving skips null values, so
    /// such keys stay as they are in the file.
    /// </summary>
    [ObservableProperty] private string? selectedResolution;
    [ObservableProperty] private string? selectedFps;
    [ObservableProperty] private string? selectedCodec;
    [ObservableProperty] private string? selectedBitrate;
    [ObservableProperty] private string? selectedExposure;
    [ObservableProperty] private string? selectedContrast;
    [ObservableProperty] private string? selectedHue;
    [ObservableProperty] private string? selectedSaturation;
    [ObservableProperty] private string? selectedLuminance;
    [ObservableProperty] private string? selectedFpvNoiseLevel;
    [ObservableProperty] private string? selectedFpvRoiQp;
    [ObservableProperty] private string? selectedFpvRefEnhance;
    [ObservableProperty] private string? selectedFpvRefPred;
    [ObservableProperty] private string? selectedFpvIntraLine;
    [ObservableProperty] private string? selectedFpvIntraQp;
    /// <summary>
    /// Bool settings are written as "true" or "false" on every save, so saving adds these keys if
    /// the file lacked them; on load, only the exact text "true" sets them.
    /// </summary>
    [ObservableProperty] private bool flipEnabled;
    [ObservableProperty] private bool mirrorEnabled;
    [ObservableProperty] private bool recordEnabled;
    [ObservableProperty] private bool recordNoTimeEnabled;
    [ObservableProperty] private bool audioEnabled;
    [ObservableProperty] private bool fpvEnabled;

    // fpv.roiRect "left,top,width,height"; each part a one-item collection that the view binds as [0].
    public ObservableCollection<string> FpvRoiRectLeft { get; } = [""];
    public ObservableCollection<string> FpvRoiRectTop { get; } = [""];
    public ObservableCollection<string> FpvRoiRectWidth { get; } = [""];
    public ObservableCollection<string> FpvRoiRectHeight { get; } = [""];

    public CameraSettingsTabViewModel(DeviceConnection device, StatusBarViewModel statusBar) : base(device, statusBar) { }

    private static string Flag(bool value) => value ? "true" : "false";

    /// <summary>Each majestic.yaml key with the property that shows it.</summary>
    private (string Key, Func<string?> Get, Action<string?> Set)[] Fields =>
    [
        ("video0.size", () => SelectedResolution, value => SelectedResolution = value),
        ("video0.fps", () => SelectedFps, value => SelectedFps = value),
        ("video0.codec", () => SelectedCodec, value => SelectedCodec = value),
        ("video0.bitrate", () => SelectedBitrate, value => SelectedBitrate = value),
        ("isp.exposure", () => SelectedExposure, value => SelectedExposure = value),
        ("image.contrast", () => SelectedContrast, value => SelectedContrast = value),
        ("image.hue", () => SelectedHue, value => SelectedHue = value),
        ("image.saturation", () => SelectedSaturation, value => SelectedSaturation = value),
        ("image.luminance", () => SelectedLuminance, value => SelectedLuminance = value),
        ("image.flip", () => Flag(FlipEnabled), value => FlipEnabled = value == "true"),
        ("image.mirror", () => Flag(MirrorEnabled), value => MirrorEnabled = value == "true"),
        ("records.enabled", () => Flag(RecordEnabled), value => RecordEnabled = value == "true"),
        ("records.notime", () => Flag(RecordNoTimeEnabled), value => RecordNoTimeEnabled = value == "true"),
        ("audio.enabled", () => Flag(AudioEnabled), value => AudioEnabled = value == "true"),
        ("fpv.enabled", () => Flag(FpvEnabled), value => FpvEnabled = value == "true"),
        ("fpv.noiseLevel", () => SelectedFpvNoiseLevel, value => SelectedFpvNoiseLevel = value),
        ("fpv.roiQp", () => SelectedFpvRoiQp, value => SelectedFpvRoiQp = value),
        ("fpv.refEnhance", () => SelectedFpvRefEnhance, value => SelectedFpvRefEnhance = value),
        ("fpv.refPred", () => SelectedFpvRefPred, value => SelectedFpvRefPred = value),
        ("fpv.intraLine", () => SelectedFpvIntraLine, value => SelectedFpvIntraLine = value),
        ("fpv.intraQp", () => SelectedFpvIntraQp, value => SelectedFpvIntraQp = value),
        ("fpv.roiRect", GetRoiRect, SetRoiRect),
    ];

    /// <summary>
    /// Gives fpv.roiRect as four comma-joined parts, e.g. "0,0,640,360", or null when all four are
    /// blank, so that saving leaves the key alone.
    /// </summary>
    private string? GetRoiRect()
    {
        var parts = new[] { FpvRoiRectLeft[0], FpvRoiRectTop[0], FpvRoiRectWidth[0], FpvRoiRectHeight[0] };
        return parts.All(string.IsNullOrWhiteSpace) ? null : string.Join(",", parts);
    }

    private void SetRoiRect(string? value)
    {
        // Padding with four empty strings fills the parts the value lacks: "10,20" gives left 10,
        // top 20 and a blank width and height, and null clears all four; parts past the fourth are
        // dropped.
        var parts = (value ?? "").Split(',').Concat(["", "", "", ""]).ToArray();
        (FpvRoiRectLeft[0], FpvRoiRectTop[0], FpvRoiRectWidth[0], FpvRoiRectHeight[0]) = (parts[0], parts[1], parts[2], parts[3]);
    }

    public override async Task LoadAsync()
    {
        // Each field's setter runs, so a key missing from the file clears its property (to null,
        // or false for the check boxes).
        var yaml = new YamlConfig(await Device.ReadTextAsync(MajesticYaml));
        foreach (var field in Fields)
            field.Set(yaml.Get(field.Key));
    }

    [RelayCommand]
    private Task SaveRestartMajesticAsync() => RunAsync(async () =>
    {
        // Fields is rebuilt on each access and is read here inside the edit, so the values saved
        // are those held when the file text comes back.
        await Device.EditTextAsync(MajesticYaml,
            text => YamlConfig.Set(text, Fields.Select(field => (field.Key, field.Get())).ToArray()));
        // Sends majestic a hangup signal, and only after the upload has finished; any exception
        // above skips this step, and RunAsync shows its message.
        await Device.RunAsync("killall -HUP majestic");
        return "majestic.yaml saved, majestic restarted";
    });
}
