using Avalonia.Controls;

namespace RalneRex.Views;

/// <summary>The window's content: the connect bar, the six tabs and the status bar.</summary>
public partial class MainView : UserControl
{
    public MainView() => InitializeComponent();
}
