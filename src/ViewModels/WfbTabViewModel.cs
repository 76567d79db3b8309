using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RalneRex.Models;
using RalneRex.Services;

namespace RalneRex.ViewModels;

/// <summary>The WFB tab: the camera's wireless link in /etc/wfb.conf.</summary>
public partial class WfbTabViewModel(DeviceConnection device, StatusBarViewModel statusBar) : DeviceTabViewModel(device, statusBar)
{
    private const string WfbConf = "/etc/wfb.conf";

    public string[] Frequencies58GHz { get; } = WifiChannels.Band58;
    public string[] Frequencies24GHz { get; } = WifiChannels.Band24;
    public int MaxPower { get; } = 63;
    public string[] McsIndex { get; } = Numbers(0, 7);
    public string[] FecK { get; } = Numbers(1, 12);
    public string[] FecN { get; } = Numbers(1, 12);
    public string[] Bandwidth { get; } = ["20", "40"];

    [ObservableProperty] private string? selectedFrequency58String;
    [ObservableProperty] private string? selectedFrequency24String;
    [ObservableProperty] private int selectedPower;
    [ObservableProperty] private string? selectedMcsIndex;
    [ObservableProperty] private string? selectedFecK;
    [ObservableProperty] private string? selectedFecN;
    [ObservableProperty] private bool selectedStbc;
    [ObservableProperty] private bool selectedLdpc;
    [ObservableProperty] private string? selectedBandwidth;
    [ObservableProperty] private string? selectedMlink;

    // A channel lies in one band: choosing a frequency in one combo clears the other.
    partial void OnSelectedFrequency58StringChanged(string? value)
    {
        if (value != null) SelectedFrequency24String = null;
    }

    partial void OnSelectedFrequency24StringChanged(string? value)
    {
        if (value != null) SelectedFrequency58String = null;
    }

    public override async Task LoadAsync()
    {
        var text = await Device.ReadTextAsync(WfbConf);
        string? Value(string key) => KeyValueConfig.Get(text, key);
        var frequency = int.TryParse(Value("channel"), out var channel) ? WifiChannels.Format(channel) : null;
        SelectedFrequency58String = Frequencies58GHz.Contains(frequency) ? frequency : null;
        SelectedFrequency24String = Frequencies24GHz.Contains(frequency) ? frequency : null;
        SelectedPower = int.TryParse(Value("driver_txpower_override"), out var power) ? power : 0;
        SelectedMcsIndex = Value("mcs_index");
        SelectedFecK = Value("fec_k");
        SelectedFecN = Value("fec_n");
        SelectedStbc = Value("stbc") == "1";
        SelectedLdpc = Value("ldpc") == "1";
        SelectedBandwidth = Value("bandwidth");
        SelectedMlink = Value("mlink");
    }

    [RelayCommand]
    private Task RestartWfbAsync() => RunAsync(async () =>
    {
        var frequency = SelectedFrequency58String ?? SelectedFrequency24String;
        await Device.EditTextAsync(WfbConf, text => KeyValueConfig.Set(text,
            ("channel", frequency == null ? null : WifiChannels.Channel(frequency)),
            ("driver_txpower_override", SelectedPower.ToString()), ("mcs_index", SelectedMcsIndex),
            ("fec_k", SelectedFecK), ("fec_n", SelectedFecN), ("stbc", SelectedStbc ? "1" : "0"),
            ("ldpc", SelectedLdpc ? "1" : "0"), ("bandwidth", SelectedBandwidth), ("mlink", SelectedMlink)));
        await Device.RunAsync("wifibroadcast restart");
        return "wfb.conf saved, link restarted";
    });
}
