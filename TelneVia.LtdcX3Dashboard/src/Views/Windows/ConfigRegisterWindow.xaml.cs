/*
 * Code-behind for a window that takes its view model through the constructor and stores it as the
 * data context, exposing it through a typed private property.
 */
using TelneVia.Common.Controls;
using System.Windows;
using System.Windows.Controls;

namespace TelneVia.LtdcX3Dashboard.Views.Windows
{
    /// <summary>
    /// Interaction logic for ConfigRegisterWindow.xaml
    /// </summary>
    public partial class ConfigRegisterWindow : Window
    {
        /// <summary>
        /// Typed view over DataContext; the getter casts, so it throws if DataContext is later
        /// replaced by an object of another type.
        /// </summary>
        private ViewModels.Interfaces.IConfigRegisterWindowViewModel ViewModel
        {
            get { return (ViewModels.Interfaces.IConfigRegisterWindowViewModel)DataContext; }
            set { DataContext = value; }
        }

        public ConfigRegisterWindow(ViewModels.Interfaces.IConfigRegisterWindowViewModel viewModel)
        {
            InitializeComponent();

            // Runs after InitializeComponent, so the controls exist before bindings are resolved
            // against the view model.
            ViewModel = viewModel;
        }
    }
}
