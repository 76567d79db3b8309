/*
 * Avalonia tab view that loads its XAML controls, then takes its view model from the app-wide
 * service container.
 */
using Avalonia.Controls;
using Microsoft.Extensions.DependencyInjection;
using RalneRex.ViewModels;

namespace RalneRex.Views;

public partial class TelemetryTabView : UserControl
{
    public TelemetryTabView()
    {
        InitializeComponent();
        // GetService returns null for an unregistered view model, which would leave this view's
        // bindings without a source.
        DataContext = App.ServiceProvider.GetService<TelemetryTabViewModel>();
    }
}
