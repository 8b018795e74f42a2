/*
 * Code-behind for a status register window that receives its view model in the constructor and
 * sets it as the data context, reached through a typed private property.
 */
using TelneVia.Common.Controls;
using System.Windows;
using System.Windows.Controls;

namespace TelneVia.LtdcX3Dashboard.Views.Windows
{
    /// <summary>
    /// Interaction logic for StatusRegisterWindow.xaml
    /// </summary>
    public partial class StatusRegisterWindow : Window
    {
        /// <summary>
        /// Typed view over DataContext; the cast throws if DataContext later holds another type.
        /// </summary>
        private ViewModels.Interfaces.IStatusRegisterWindowViewModel ViewModel
        {
            get { return (ViewModels.Interfaces.IStatusRegisterWindowViewModel)DataContext; }
            set { DataContext = value; }
        }

        public StatusRegisterWindow(ViewModels.Interfaces.IStatusRegisterWindowViewModel viewModel)
        {
            InitializeComponent();

            // Assigned after InitializeComponent so the named controls exist when bindings
            // resolve.
            ViewModel = viewModel;
        }
    }
}
