using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RalneRex.Models;
using RalneRex.Services;

namespace RalneRex.ViewModels;

/// <summary>The WFB GS tab: the Radxa ground station's link in /etc/wifibroadcast.cfg and its TX power.</summary>
public partial class WfbGSTabViewModel(DeviceConnection device, StatusBarViewModel statusBar) : DeviceTabViewModel(device, statusBar)
{
    private const string WifibroadcastCfg = "/etc/wifibroadcast.cfg";
    private const string ModprobeWfb = "/etc/modprobe.d/wfb.conf";
    private static readonly Regex PowerOption = new(@"(rtw_tx_pwr_idx_override=)(\d+)");

    public string[] Frequencies { get; } = WifiChannels.Band24.Concat(WifiChannels.Band58).ToArray();
    public string[] Power { get; } = Numbers(1, 63);

    [ObservableProperty] private string? selectedFrequency;
    [ObservableProperty] private string? selectedPower;
    [ObservableProperty] private string? wifiRegion;
    [ObservableProperty] private string? gsMavlink;
    [ObservableProperty] private string? gsVideo;

    protected override bool Serves(DeviceType deviceType) => deviceType == DeviceType.Radxa;

    public override async Task LoadAsync()
    {
        var cfg = await Device.ReadTextAsync(WifibroadcastCfg);
        SelectedFrequency = int.TryParse(IniConfig.Get(cfg, "common", "wifi_channel"), out var channel)
            ? WifiChannels.Format(channel) : null;
        WifiRegion = IniConfig.Get(cfg, "common", "wifi_region");
        GsMavlink = IniConfig.Get(cfg, "gs_mavlink", "peer");
        GsVideo = IniConfig.Get(cfg, "gs_video", "peer");
        var power = PowerOption.Match(await Device.ReadTextAsync(ModprobeWfb));
        SelectedPower = power.Success ? power.Groups[2].Value : null;
    }

    [RelayCommand]
    private Task RestartWfbAsync() => RunAsync(async () =>
    {
        await Device.EditTextAsync(WifibroadcastCfg, cfg =>
        {
            cfg = IniConfig.Set(cfg, "common", "wifi_channel", SelectedFrequency == null ? null : WifiChannels.Channel(SelectedFrequency));
            cfg = IniConfig.Set(cfg, "common", "wifi_region", WifiRegion);
            cfg = IniConfig.Set(cfg, "gs_mavlink", "peer", GsMavlink);
            return IniConfig.Set(cfg, "gs_video", "peer", GsVideo);
        });
        if (SelectedPower != null)
            await Device.EditTextAsync(ModprobeWfb, text => PowerOption.Replace(text, "${1}" + SelectedPower));
        await Device.RunAsync("systemctl restart wifibroadcast@gs");
        return "wifibroadcast.cfg and wfb.conf saved, wifibroadcast@gs restarted";
    });
}
