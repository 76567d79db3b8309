using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RalneRex.Services;

namespace RalneRex.ViewModels;

/// <summary>The Telemetry tab: /etc/telemetry.conf, the UART0 console in /etc/inittab, and the 40 MHz link.</summary>
public partial class TelemetryTabViewModel(DeviceConnection device, StatusBarViewModel statusBar, WfbTabViewModel wfb)
    : DeviceTabViewModel(device, statusBar)
{
    private const string TelemetryConf = "/etc/telemetry.conf";
    /// <summary>
    /// Matched against trimmed lines, so only an exact copy of this text, ignoring surrounding
    /// spaces, is toggled.
    /// </summary>
    private const string ConsoleLine = "console::respawn:/sbin/getty -L console 0 vt100";

    public string[] SerialPorts { get; } = ["/dev/ttyS0", "/dev/ttyS1", "/dev/ttyS2"];
    public string[] BaudRates { get; } = ["4800", "9600", "19200", "38400", "57600", "115200", "230400", "460800", "921600"];
    public string[] Routers { get; } = ["mavfwd", "mavlink-routerd", "msposd"];
    public string[] MspFps { get; } = ["10", "20", "30", "50", "60"];
    public string[] McsIndex { get; } = Numbers(0, 7);
    public string[] Aggregate { get; } = Numbers(0, 15);
    public string[] RcChannel { get; } = Numbers(0, 16);

    [ObservableProperty] private string? selectedSerialPort;
    [ObservableProperty] private string? selectedBaudRate;
    [ObservableProperty] private string? selectedRouter;
    [ObservableProperty] private string? selectedMspFps;
    [ObservableProperty] private string? selectedMcsIndex;
    [ObservableProperty] private string? selectedAggregate;
    [ObservableProperty] private string? selectedRcChannel;

    /// <summary>
    /// Every Is*Enabled mirrors CanConnect. Adding one means adding its name to the list in
    /// OnPropertyChanged.
    /// </summary>
    public bool IsSerialPortEnabled => CanConnect;
    public bool IsBaudRateEnabled => CanConnect;
    public bool IsRouterEnabled => CanConnect;
    public bool IsMspFpsEnabled => CanConnect;
    public bool IsMcsIndexEnabled => CanConnect;
    public bool IsAggregateEnabled => CanConnect;
    public bool IsRcChannelEnabled => CanConnect;
    public bool Is40MhzEnabled => CanConnect;

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        if (e.PropertyName == nameof(CanConnect))
            foreach (var name in new[] { nameof(IsSerialPortEnabled), nameof(IsBaudRateEnabled), nameof(IsRouterEnabled),
                         nameof(IsMspFpsEnabled), nameof(IsMcsIndexEnabled), nameof(IsAggregateEnabled),
                         nameof(IsRcChannelEnabled), nameof(Is40MhzEnabled) })
                base.OnPropertyChanged(new PropertyChangedEventArgs(name));
    }

    public override async Task LoadAsync()
    {
        var text = await Device.ReadTextAsync(TelemetryConf);
        SelectedSerialPort = KeyValueConfig.Get(text, "serial");
        SelectedBaudRate = KeyValueConfig.Get(text, "baud");
        SelectedRouter = KeyValueConfig.Get(text, "router");
        // The file's "fps" key feeds the MSP FPS combo.
        SelectedMspFps = KeyValueConfig.Get(text, "fps");
        SelectedMcsIndex = KeyValueConfig.Get(text, "mcs_index");
        SelectedAggregate = KeyValueConfig.Get(text, "aggregate");
        SelectedRcChannel = KeyValueConfig.Get(text, "channels");
    }

    [RelayCommand]
    private Task SaveAndRestartTelemetryAsync() => EditTelemetryAsync(text => KeyValueConfig.Set(text,
        ("serial", SelectedSerialPort), ("baud", SelectedBaudRate), ("router", SelectedRouter), ("fps", SelectedMspFps),
        ("mcs_index", SelectedMcsIndex), ("aggregate", SelectedAggregate), ("channels", SelectedRcChannel)),
        "telemetry.conf saved, telemetry restarted");

    [RelayCommand]
    private Task AddMavlinkAsync() =>
        EditTelemetryAsync(text => KeyValueConfig.Set(text, ("router", "mavfwd")), "MAVLink router set");

    [RelayCommand]
    private Task MSPOSDExtraCameraAsync() => EditTelemetryAsync(
        text => KeyValueConfig.Set(text, ("router", "msposd"), ("msposd_mode", "camera")), "MSPOSD camera extra set");

    [RelayCommand]
    private Task MSPOSDExtraGSAsync() => EditTelemetryAsync(
        text => KeyValueConfig.Set(text, ("router", "msposd"), ("msposd_mode", "gs")), "MSPOSD GS extra set");

    [RelayCommand]
    private Task RemoveMSPOSDExtraAsync() =>
        EditTelemetryAsync(text => KeyValueConfig.Remove(text, "msposd_mode"), "MSPOSD extra removed");

    private Task EditTelemetryAsync(Func<string, string> edit, string message) => RunAsync(async () =>
    {
        // Edit, then restart, then reload, so the combos show the saved file. A failed restart
        // skips the reload.
        await Device.EditTextAsync(TelemetryConf, edit);
        await Device.RunAsync("telemetry restart");
        await LoadAsync();
        return message;
    });

    // UART0 carries the console; commenting its getty line out frees it for telemetry.
    [RelayCommand]
    private Task EnableUART0Async() =>
        EditInittabAsync(ConsoleLine, "#" + ConsoleLine, "UART0 freed for telemetry; reboot the camera to apply.");

    [RelayCommand]
    private Task DisableUART0Async() =>
        EditInittabAsync("#" + ConsoleLine, ConsoleLine, "UART0 console restored; reboot the camera to apply.");

    private Task EditInittabAsync(string from, string to, string message) => RunAsync(async () =>
    {
        await Device.EditTextAsync("/etc/inittab",
            text => string.Join('\n', text.Split('\n').Select(line => line.Trim() == from ? to : line)));
        return message;
    });

    [RelayCommand]
    private Task Enable40MhzAsync() => RunAsync(async () =>
    {
        // The link bandwidth lives in wfb.conf, so the link is restarted to apply it.
        await Device.EditTextAsync("/etc/wfb.conf", text => KeyValueConfig.Set(text, ("bandwidth", "40")));
        await Device.RunAsync("wifibroadcast restart");
        // Reloads the WFB tab directly so it shows 40, whether or not that tab is enabled.
        await wfb.LoadAsync();
        return "40 MHz bandwidth set, link restarted";
    });
}
