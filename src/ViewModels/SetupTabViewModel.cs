using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RalneRex.Models;
using RalneRex.Services;

namespace RalneRex.ViewModels;

/// <summary>The Setup tab: encryption keys, sensor files and the IP scan.</summary>
public partial class SetupTabViewModel : DeviceTabViewModel
{
    private const string DroneKey = "/etc/drone.key";
    /// <summary>
    /// These strings are both the combo items and the switch cases below, so changing the text
    /// changes what matches.
    /// </summary>
    private const string UploadKey = "Upload drone.key";
    private const string DownloadKey = "Download drone.key";
    private const string GenerateKeys = "Generate keys";

    /// <summary>
    /// Sensor files ship beside the executable, unlike the key, which is kept under AppData.
    /// </summary>
    private static readonly string SensorsFolder = Path.Combine(AppContext.BaseDirectory, "sensors");
    private readonly ConnectControlsViewModel connect;

    public string[] KeyManagementActions { get; } = [UploadKey, DownloadKey];
    public string[] DroneKeyActionItems { get; } = [GenerateKeys, DownloadKey];

    [ObservableProperty] private string? selectedKeyManagementAction;
    [ObservableProperty] private string? selectedDroneKeyActionItem;
    [ObservableProperty] private string keyStatusMessage = "";
    [ObservableProperty] private IBrush keyStatusColor = Brushes.Gray;
    [ObservableProperty] private string chkSum = "";
    [ObservableProperty] private IBrush chkSumStatusColor = Brushes.Red;

    /// <summary>
    /// Listed once at construction, so later files are not seen. A missing folder gives an empty
    /// list.
    /// </summary>
    public string[] LocalSensors { get; } = Directory.Exists(SensorsFolder)
        ? Directory.GetFiles(SensorsFolder).Select(Path.GetFileName).OfType<string>().Order().ToArray()
        : [];

    [ObservableProperty] private string? selectedSensor;

    /// <summary>Uploads the selected sensor file and points majestic.yaml at it.</summary>
    public IAsyncRelayCommand SensorFilesUpdate { get; }

    [ObservableProperty] private string scanIp = "";
    [ObservableProperty] private string scanMessages = "";
    [ObservableProperty] private string scanIPResultTextBox = "";

    /// <summary>
    /// Computed once: the first IPv4 address of an up, non-loopback interface, or "unknown" when
    /// there is none.
    /// </summary>
    public string ScanIPLabel { get; } = "Your IP: " + (NetworkInterface.GetAllNetworkInterfaces()
        .Where(network => network.OperationalStatus == OperationalStatus.Up && network.NetworkInterfaceType != NetworkInterfaceType.Loopback)
        .SelectMany(network => network.GetIPProperties().UnicastAddresses).Select(unicast => unicast.Address)
        .FirstOrDefault(address => address.AddressFamily == AddressFamily.InterNetwork)?.ToString() ?? "unknown");

    /// <summary>
    /// Reads the type currently chosen in the connect controls, which can change after connecting.
    /// </summary>
    public bool IsCamera => connect.DeviceType == DeviceType.Camera;
    public bool IsRadxa => connect.DeviceType == DeviceType.Radxa;

    private static string LocalKey => AppData.PathOf(Path.Combine("keys", "drone.key"));

    public SetupTabViewModel(DeviceConnection device, StatusBarViewModel statusBar, ConnectControlsViewModel connect)
        : base(device, statusBar)
    {
        this.connect = connect;
        SensorFilesUpdate = new AsyncRelayCommand(UpdateSensorAsync);
        // Forwards DeviceType changes so bindings on IsCamera and IsRadxa update.
        connect.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName != nameof(ConnectControlsViewModel.DeviceType)) return;
            OnPropertyChanged(nameof(IsCamera));
            OnPropertyChanged(nameof(IsRadxa));
        };
    }

    /// <summary>
    /// Enabled for any connected type. Only the checksum part is limited to cameras.
    /// </summary>
    protected override bool Serves(DeviceType deviceType) => deviceType != DeviceType.None;

    /// <summary>
    /// Only cameras get the checksum check.
    /// </summary>
    public override Task LoadAsync() => IsCamera ? RefreshChecksumAsync() : Task.CompletedTask;

    /// <summary>ChkSum is the device's drone.key MD5: green when it equals the local key's, red otherwise.</summary>
    private async Task RefreshChecksumAsync()
    {
        // md5sum prints "<hash>  <path>", so the first space-separated part is the hash.
        ChkSum = (await Device.RunAsync($"md5sum {DroneKey}")).Split(' ')[0];
        // Lowercase hex matches md5sum's output. With no local key the result is null, so the
        // light stays red.
        var local = File.Exists(LocalKey) ? Convert.ToHexStringLower(MD5.HashData(File.ReadAllBytes(LocalKey))) : null;
        ChkSumStatusColor = ChkSum == local ? Brushes.Green : Brushes.Red;
    }

    [RelayCommand]
    private Task ExecuteKeyActionAsync() => RunKeyActionAsync(SelectedKeyManagementAction);

    [RelayCommand]
    private Task SendDroneKeyAsync() => RunKeyActionAsync(SelectedDroneKeyActionItem);

    private async Task RunKeyActionAsync(string? action)
    {
        if (action == null)
        {
            // The same hint goes to the tab and to the status bar.
            KeyStatusMessage = StatusBar.LastMessage = "Select a key action first.";
            return;
        }
        try
        {
            switch (action)
            {
                case GenerateKeys:
                    // Runs in /etc so the generated keys are written there.
                    await Device.RunAsync("cd /etc && wfb_keygen");
                    break;
                // Must stay above the plain UploadKey case, which would otherwise take every
                // upload.
                case UploadKey when !File.Exists(LocalKey):
                    throw new FileNotFoundException("there is no local drone.key; download one first.");
                case UploadKey:
                    await Device.UploadAsync(DroneKey, await File.ReadAllBytesAsync(LocalKey));
                    break;
                case DownloadKey:
                    // Overwrites any existing local key.
                    await File.WriteAllBytesAsync(LocalKey, await Device.DownloadAsync(DroneKey));
                    break;
            }
            (KeyStatusColor, KeyStatusMessage) = (Brushes.Green, $"{action}: done");
        }
        catch (Exception e)
        {
            (KeyStatusColor, KeyStatusMessage) = (Brushes.Red, $"{action} failed: {e.Message}");
        }
        StatusBar.LastMessage = KeyStatusMessage;
        // The checksum is refreshed even after a failed action. It has its own try so a refresh
        // error leaves the key status untouched.
        if (!IsCamera) return;
        try { await RefreshChecksumAsync(); }
        catch (Exception e) { StatusBar.LastMessage = e.Message; }
    }

    private async Task UpdateSensorAsync()
    {
        if (SelectedSensor == null)
        {
            StatusBar.LastMessage = "Select a sensor file first.";
            return;
        }
        // Copied before the await so a selection change during the upload cannot mix file names.
        var sensor = SelectedSensor;
        await RunAsync(async () =>
        {
            var remote = "/etc/sensors/" + sensor;
            await Device.UploadAsync(remote, await File.ReadAllBytesAsync(Path.Combine(SensorsFolder, sensor)));
            // The config is pointed at the file only after the upload, and majestic is signalled
            // last.
            await Device.EditTextAsync("/etc/majestic.yaml", text => YamlConfig.Set(text, ("isp.sensorConfig", remote)));
            await Device.RunAsync("killall -HUP majestic");
            return $"Sensor {sensor} applied, majestic restarted";
        });
    }

    [RelayCommand]
    private async Task ScanAsync()
    {
        var prefix = ScanIp.Trim();
        // Accepts three groups of one to three digits, each followed by a dot, e.g. "192.168.0.".
        // The octets are not range-checked; a bad one makes each ping throw and count as no
        // answer.
        if (!Regex.IsMatch(prefix, @"^(\d{1,3}\.){3}$"))
        {
            ScanMessages = "Type the subnet as three numbers each followed by a dot, e.g. 192.168.0.";
            return;
        }
        ScanMessages = "Scanning...";
        // All 254 hosts, .1 to .254, are pinged at once with a 500 ms timeout, so the scan lasts
        // about as long as the slowest ping.
        var answers = await Task.WhenAll(Enumerable.Range(1, 254).Select(async host =>
        {
            try
            {
                using var ping = new Ping();
                return (await ping.SendPingAsync(prefix + host, 500)).Status == IPStatus.Success ? prefix + host : null;
            }
            catch (Exception)
            {
                return null;
            }
        }));
        // WhenAll keeps input order, so the hosts that answered come out in host-number order.
        var found = answers.OfType<string>().ToList();
        ScanIPResultTextBox = string.Join(Environment.NewLine, found);
        // New addresses join the connect list but are saved only at the next successful connect.
        foreach (var address in found.Where(address => !connect.DevicesList.Contains(address)))
            connect.DevicesList.Add(address);
        ScanMessages = "Scan Completed";
    }
}
