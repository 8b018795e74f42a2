/*
 * Code-behind for a window that shows one image with a given title, binding its markup to the
 * window itself.
 */
using TelneVia.Common.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TelneVia.LtdcX3Dashboard.Views.Windows
{
    /// <summary>
    /// Interaction logic for ImageWindow.xaml
    /// </summary>
    public partial class ImageWindow : Window
    {
        /// <summary>
        /// Get-only, so it can only be set in the constructor and raises no change notice.
        /// </summary>
        public ImageSource Image { get; }

        public ImageWindow(string title, string imageUrl)
        {
            Title = title;
            Image = TelviTia.Media.Utilities.ImageUtils.getImageSourceFromResource(imageUrl, true);
            InitializeComponent();

            // Set last, so bindings first read Image after it already holds its value.
            this.DataContext = this;
        }
    }
}
