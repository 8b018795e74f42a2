/*
 * Code-behind for a results window that takes its view model through the constructor and makes it
 * the data context, reached through a typed private property.
 */
using TelneVia.Common.Controls;
using System.Windows;
using System.Windows.Controls;

namespace TelneVia.LtdcX3Dashboard.Views.Windows
{
    /// <summary>
    /// Interaction logic for ResultsWindow.xaml
    /// </summary>
    public partial class ResultsWindow : Window
    {
        /// <summary>
        /// The getter casts DataContext and throws if another type is assigned later.
        /// </summary>
        private ViewModels.Interfaces.IResultsWindowViewModel ViewModel
        {
            get { return (ViewModels.Interfaces.IResultsWindowViewModel)DataContext; }
            set { DataContext = value; }
        }

        public ResultsWindow(ViewModels.Interfaces.IResultsWindowViewModel viewModel)
        {
            InitializeComponent();

            ViewModel = viewModel;
        }
    }
}
