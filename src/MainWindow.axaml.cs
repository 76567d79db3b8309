/*
 * Main application window whose constructor only loads its XAML-defined layout.
 */
using Avalonia.Controls;


namespace RalneRex.Views;


public partial class MainWindow : Window
    {
    public MainWindow()
        {

        InitializeComponent();

        }

    }
