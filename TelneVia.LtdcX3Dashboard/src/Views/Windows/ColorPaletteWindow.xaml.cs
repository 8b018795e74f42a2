/*
 * Code-behind for a window that receives its view model through the constructor and installs it as
 * the data context, so every binding in the markup resolves against that view model.
 */
using System.Windows;
using System.Windows.Controls;
using TelneVia.LtdcX3Dashboard.ViewModels.Interfaces;

namespace TelneVia.LtdcX3Dashboard.Views.Windows
{
    /// <summary>
    /// Interaction logic for ColorPaletteWindow.xaml
    /// </summary>
    public partial class ColorPaletteWindow : Window
    {
        public ColorPaletteWindow(IColorPaletteWindowViewModel viewModel)
        {
            InitializeComponent();

            this.DataContext = viewModel;
        }
    }
}
