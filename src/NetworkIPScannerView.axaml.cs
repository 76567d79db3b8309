/*
 * User control that loads its layout and takes its view model from the application's service
 * provider.
 */
using Avalonia.Controls;
using Microsoft.Extensions.DependencyInjection;
using RalneRex.ViewModels;

namespace RalneRex.Views;

public partial class NetworkIPScannerView : UserControl
    {
    public NetworkIPScannerView()
        {
        InitializeComponent();
        
        // In the designer, returns before any service lookup, leaving DataContext unset.
        if(Design.IsDesignMode) return;
        
        // GetService returns null if SetupTabViewModel is unregistered, leaving bindings without a
        // source.
        DataContext = App.ServiceProvider.GetService<SetupTabViewModel>();
        }
    }
