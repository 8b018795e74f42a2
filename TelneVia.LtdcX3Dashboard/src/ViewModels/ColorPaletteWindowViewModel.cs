/*
 * Reads a colour resource dictionary once, in the constructor, and turns its Color entries into
 * ColorPalette objects published through ColorPalettes. Each key is split so that its last three
 * characters become the variant label and everything before them the palette name. Variants that
 * share a name are gathered under one palette. Each palette's variants are then sorted by Variant,
 * highest first, before the palette is added to the bound collection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using System.Windows;
using System.Linq;
using System.Windows.Media;

using TelneVia.LtdcX3Dashboard.Models;
using TelneVia.LtdcX3Dashboard.ViewModels.Interfaces;

using TelviTia.Common.Utilities;

namespace TelneVia.LtdcX3Dashboard.ViewModels
{
    /// <summary>
    /// Builds colour palettes from the Color entries of Styles/TelneViaColors.xaml, grouped by key
    /// name.
    /// </summary>
    public class ColorPaletteWindowViewModel : IColorPaletteWindowViewModel
    {
        #region Properties

        public ObservableCollection<ColorPalette> ColorPalettes { get; set; } = new ObservableCollection<ColorPalette>();

        #endregion

        #region Constructor

        public ColorPaletteWindowViewModel()
        {
            var resourceDict = new ResourceDictionary();
            resourceDict.Source = Utils.getAbsoluteResourceUri("Styles/TelneViaColors.xaml");

            var colorPalettes = new List<ColorPalette>();
            foreach (var entry in resourceDict.Keys)
            {
                // The explicit cast assumes every key in the dictionary is a string; any other key
                // type throws InvalidCastException here.
                string entryName = (string)entry;
                // Keys of three characters or fewer are skipped, since splitting them would leave
                // an empty or missing palette name.
                if (entryName.Length > 3)
                {
                    var resourceEntry = resourceDict[entry];
                    // Entries that are not Color values are ignored.
                    if (resourceEntry is Color)
                    {
                        var color = (Color)resourceEntry;

                        // Splits the key, e.g. "Accent500" gives palette name "Accent" and variant
                        // "500".
                        string name = entryName.Substring(0, entryName.Length - 3);
                        var colorVariant = new ColorVariant(entryName.Substring(entryName.Length - 3), color);

                        // Linear search over the palettes built so far; a name seen before reuses
                        // its palette instead of creating a duplicate.
                        var existingColorPalette = colorPalettes.Where(p => p.Name == name).FirstOrDefault();
                        if (existingColorPalette == null)
                        {
                            colorPalettes.Add(new ColorPalette()
                            {
                                Name = name,
                                Variants = new List<ColorVariant>() { colorVariant }
                            });
                        }
                        else
                        {
                            existingColorPalette.Variants.Add(colorVariant);
                        }
                    }
                }
            }

            foreach (var colorPalette in colorPalettes)
            {
                // Sorting happens before the palette is added, so bindings on ColorPalettes only
                // ever see the final order.
                colorPalette.Variants = colorPalette.Variants.OrderByDescending(v => v.Variant).ToList();
                ColorPalettes.Add(colorPalette);
            }
        }

        #endregion
    }
}
