using System.Collections.Generic;
using System.Windows.Media;

namespace TelneVia.LtdcX3Dashboard.Models
{
    /// <summary>
    /// The colours that share a name in Styles/TelneViaColors.xaml.
    /// </summary>
    public class ColorPalette
    {
        public string Name { get; set; }
        public List<ColorVariant> Variants { get; set; }
    }

    /// <summary>
    /// One colour of a palette, e.g. variant "500" of palette "Blue".
    /// </summary>
    public class ColorVariant
    {
        public string Variant { get; }
        public Color Color { get; }

        public ColorVariant(string variant, Color color)
        {
            Variant = variant;
            Color = color;
        }
    }
}
