using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace RalneRex.Views;

public partial class PresetDetailsView : UserControl
{
    public PresetDetailsView()
    {
        // Loads the markup; compiled bindings expect a PresetsTabViewModel DataContext.
        InitializeComponent();
    }
}
