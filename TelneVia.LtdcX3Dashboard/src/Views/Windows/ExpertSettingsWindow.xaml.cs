/*
 * Code-behind for a window that gates extra settings behind a password. The view model arrives
 * through the constructor and becomes the data context. When the check handler runs, it hashes the
 * text in the password box with SHA-512 and compares the hex digest with a fixed value. It then
 * sets the view model's unlocked or invalid flag, which the markup can bind to.
 */
using TelneVia.Common.Controls;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace TelneVia.LtdcX3Dashboard.Views.Windows
{
    /// <summary>
    /// Interaction logic for ExpertSettingsWindow.xaml
    /// </summary>
    public partial class ExpertSettingsWindow : Window
    {
        private ViewModels.Interfaces.IExpertSettingsWindowViewModel ViewModel
        {
            get { return (ViewModels.Interfaces.IExpertSettingsWindowViewModel)DataContext; }
            set { DataContext = value; }
        }

        public ExpertSettingsWindow(ViewModels.Interfaces.IExpertSettingsWindowViewModel viewModel)
        {
            InitializeComponent();

            ViewModel = viewModel;
        }

        /// <summary>
        /// Routed event handler signature; it reads the password straight from the named password
        /// box.
        /// </summary>
        private void CheckPassword(object sender, RoutedEventArgs e)
        {
            // Both flags are cleared first, so a result from an earlier attempt never lingers and
            // exactly one flag ends up true.
            ViewModel.IsUnlocked = false;
            ViewModel.IsInvalid = false;


            byte[] bytes = Encoding.UTF8.GetBytes(pwdBox.Password);

            using (System.Security.Cryptography.SHA512 sha512 =
                System.Security.Cryptography.SHA512.Create())
            {
                var hash = sha512.ComputeHash(bytes);

                // BitConverter gives uppercase byte pairs joined by hyphens, such as "2F-E4";
                // stripping hyphens and lowercasing yields the 128-character form used in the
                // comparison.
                string hashString = BitConverter.ToString(hash).Replace("-", "").ToLower();

                if (hashString == "2fe4ec8d889e8d9f228cb85d34fcaf53356aa1df27bd151390b8a2e63be88c368f8542ef13bb9f872c1cca00bcf837949fa4d46f65d955adeebb694ab61e15f4")
                {
                    ViewModel.IsUnlocked = true;
                }
                else
                {
                    ViewModel.IsInvalid = true;
                }
            }
        }
    }
}
