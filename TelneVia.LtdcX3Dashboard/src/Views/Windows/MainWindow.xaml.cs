/*
 * Opens the dashboard's tool windows from button clicks. Each handler passes ShowWindow a key and
 * a factory that builds the window and its view model from the services the running App holds.
 * With Settings.DisposeWindows set, every click builds a fresh window, and its view model is
 * disposed when that window closes. Otherwise the first window of each key is stored in
 * keptWindows and hidden instead of closed, so later clicks bring back the same instance with its
 * state.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using TelviTia.Shepherd.Config;
using TelneVia.LtdcX3Dashboard.ViewModels;

namespace TelneVia.LtdcX3Dashboard.Views.Windows
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Without Settings.DisposeWindows, each window is made once and hidden when closed.
        /// </summary>
        private readonly Dictionary<string, Window> keptWindows = new Dictionary<string, Window>();

        private App App => (App)Application.Current;

        public MainWindow(MainWindowViewModel viewModel)
        {
            InitializeComponent();

            DataContext = viewModel;
        }

        /// <summary>
        /// The factory runs only when no window is kept under this key, so services are wired into
        /// a new view model only then.
        /// </summary>
        private void OpenGraphs_Click(object sender, RoutedEventArgs e) => ShowWindow(nameof(GraphsWindow),
            () => new GraphsWindow(new GraphsWindowViewModel(App.DeviceService, App.AssemblyInfoService, App.HelpService, App.DataCacheService)));

        private void OpenResults_Click(object sender, RoutedEventArgs e) => ShowWindow(nameof(ResultsWindow),
            () => new ResultsWindow(new ResultsWindowViewModel(App.DeviceService, App.AssemblyInfoService, App.HelpService, App.NotificationService, App.DialogService)));

        private void OpenStatusRegister_Click(object sender, RoutedEventArgs e) => ShowWindow(nameof(StatusRegisterWindow),
            () => new StatusRegisterWindow(new StatusRegisterWindowViewModel(App.DeviceService, App.AssemblyInfoService, App.HelpService, App.NotificationService, App.DialogService)));

        private void OpenConfigRegister_Click(object sender, RoutedEventArgs e) => ShowWindow(nameof(ConfigRegisterWindow),
            () => new ConfigRegisterWindow(new ConfigRegisterWindowViewModel(App.DeviceService, App.AssemblyInfoService, App.HelpService)));

        private void OpenExpertSettings_Click(object sender, RoutedEventArgs e) => ShowWindow(nameof(ExpertSettingsWindow),
            () => new ExpertSettingsWindow(new ExpertSettingsWindowViewModel()));

        private void OpenColorPalette_Click(object sender, RoutedEventArgs e) => ShowWindow(nameof(ColorPaletteWindow),
            () => new ColorPaletteWindow(new ColorPaletteWindowViewModel()));

        private void OpenImage_Click(object sender, RoutedEventArgs e) => ShowWindow(nameof(ImageWindow),
            () => new ImageWindow("Image", "Images/placeholder.png"));

        /// <summary>
        /// The name is the cache key; nameof of the window type gives one cached window per type.
        /// </summary>
        private void ShowWindow(string name, Func<Window> create)
        {
            // A kept window was only hidden, so Show restores it as it was, and Activate brings it
            // to the front.
            if (keptWindows.TryGetValue(name, out Window kept))
            {
                kept.Show();
                kept.Activate();
                return;
            }

            Window window = create();
            // Owned windows stay above this window and minimize with it.
            window.Owner = this;
            // The setting is read at each creation, so changing it affects only windows made
            // afterwards.
            if (Settings.DisposeWindows)
            {
                // The view model leaves the services' events when its window closes.
                window.Closed += (s, a) => (window.DataContext as DeviceInterfaceViewModelBase)?.Dispose();
            }
            else
            {
                keptWindows[name] = window;
                window.Closing += (s, a) =>
                {
                    // Cancelling keeps the window object alive, because WPF refuses to show a
                    // window again once it has closed.
                    a.Cancel = true;
                    window.Hide();
                };
            }
            window.Show();
        }
    }
}
