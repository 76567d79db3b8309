/*
 * Opens the main window without a device and checks its title and the six tab headers in order. It
 * also checks that each tab's view, the connect bar and the status bar are bound to the same view
 * model instances the service provider returns.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using RalneRex.ViewModels;
using RalneRex.Views;
using Xunit;

namespace RalneRex.Tests;

public class StartTests
{
    [AvaloniaFact]
    public void MainWindowShowsSixTabsEachWithItsViewModel()
    {
        var window = TestApp.OpenWindow();

        Assert.Equal("CalviRel Companion", window.Title);
        // Other tests rely on this tab order when they select a tab by index or line up booleans
        // per tab.
        var tabs = window.Find<TabControl>().Items.Cast<TabItem>().ToList();
        Assert.Equal(["WFB", "Camera", "Telemetry", "Setup", "Presets", "WFB GS"], tabs.Select(tab => tab.Header));
        Assert.Same(TestApp.Get<WfbTabViewModel>(), ((Control)tabs[0].Content!).DataContext);
        Assert.Same(TestApp.Get<CameraSettingsTabViewModel>(), ((Control)tabs[1].Content!).DataContext);
        Assert.Same(TestApp.Get<TelemetryTabViewModel>(), ((Control)tabs[2].Content!).DataContext);
        Assert.Same(TestApp.Get<SetupTabViewModel>(), ((Control)tabs[3].Content!).DataContext);
        Assert.Same(TestApp.Get<PresetsTabViewModel>(), ((Control)tabs[4].Content!).DataContext);
        Assert.Same(TestApp.Get<WfbGSTabViewModel>(), ((Control)tabs[5].Content!).DataContext);
        Assert.Same(TestApp.Get<ConnectControlsViewModel>(), window.Find<ConnectControlsView>().DataContext);
        Assert.Same(TestApp.Get<StatusBarViewModel>(), window.Find<StatusBarView>().DataContext);
    }
}
