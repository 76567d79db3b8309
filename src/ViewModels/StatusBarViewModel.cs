using CommunityToolkit.Mvvm.ComponentModel;

namespace RalneRex.ViewModels;

public partial class StatusBarViewModel : ObservableObject
{
    /// <summary>
    /// ConnectControlsViewModel sets these on connect and clears them on failure.
    /// </summary>
    [ObservableProperty] private string hostName = "";
    [ObservableProperty] private string status = "Disconnected";
    [ObservableProperty] private string lastMessage = "";
    [ObservableProperty] private string sbcVersion = "";
}
