using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using TelviTia.Common.Utilities;

namespace TelviTia.Media.Utilities
{
    public abstract class ImageUtils
    {
        /// <summary>
        /// Loads an image that the calling program holds as a resource, for example
        /// "Images/placeholder.png". With limitToAssembly the pack URI names the caller's assembly.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ImageSource getImageSourceFromResource(string path, bool limitToAssembly = false)
        {
            AssemblyName caller = Assembly.GetCallingAssembly().GetName();
            return new BitmapImage(Utils.getAbsoluteResourceUri(path, limitToAssembly, caller));
        }
    }
}
