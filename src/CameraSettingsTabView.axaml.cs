/*
 * Avalonia view that loads its XAML and, outside the designer, takes its view model from the app's
 * service provider.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Microsoft.Extensions.DependencyInjection;
using RalneRex.ViewModels;

namespace RalneRex.Views;

public class
    CameraSettingsTabView : UserControl, INotifyPropertyChanged
{
    [ExcludeFromCodeCoverage]
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
            AvaloniaXamlLoader.Load(this);
    }

    public CameraSettingsTabView()
    {
        InitializeComponent();
        // In the designer, the view has no data context.
        if (Design.IsDesignMode)
            return;
        // GetService returns null if the view model isn't registered.
        DataContext = App.ServiceProvider.GetService<CameraSettingsTabViewModel>();
    }
}
