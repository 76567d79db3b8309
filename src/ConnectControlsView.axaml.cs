/*
 * Loads the control's markup, then, outside the designer, sets its data context to a view model
 * from the app's service provider.
 */
using Avalonia.Controls;
using Microsoft.Extensions.DependencyInjection;
using RalneRex.ViewModels;

namespace RalneRex.Views;

public partial class ConnectControlsView : UserControl
{
    public ConnectControlsView()
    {
        InitializeComponent();

        // In designer preview this lookup is skipped, so DataContext stays unset.
        if (!Avalonia.Controls.Design.IsDesignMode)
        {
            DataContext = App.ServiceProvider.GetService<ConnectControlsViewModel>();
        }
    }
}
