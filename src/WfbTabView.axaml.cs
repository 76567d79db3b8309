/*
 * Avalonia user control that loads its markup and, outside the designer, takes its view model from
 * the application's service provider.
 */
using Avalonia.Controls;
using Microsoft.Extensions.DependencyInjection;
using RalneRex.ViewModels;

namespace RalneRex.Views;
public partial class WfbTabView : UserControl
{
    public WfbTabView()
    {
        InitializeComponent();
        if (!Avalonia.Controls.Design.IsDesignMode)
        {
            // GetService returns null if WfbTabViewModel is not registered, which leaves the view
            // with no DataContext.
            DataContext = App.ServiceProvider.GetService<WfbTabViewModel>();
        }
    }
}
