/*
 * Turns a help string into a list of TextBlocks for an items source, splitting it into sections at
 * each '['. A section holding one ']' becomes a headline with the HelpTextHeadline style followed
 * by body text with the HelpText style, and any other section becomes a single body block. Both
 * styles are read from the application resources on each call, and non-string input returns
 * Binding.DoNothing.
 */
namespace TelneVia.LtdcX3Dashboard.Converters
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    public class HelpSourceToItemsSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string source)
            {
                Style textblockHeadlineStyle = (Style)Application.Current.Resources["HelpTextHeadline"];
                Style textblockStyle = (Style)Application.Current.Resources["HelpText"];

                List<TextBlock> helpItems = new List<TextBlock>();
                // Empty pieces are dropped, so text before the first '[' forms its own section:
                // Intro[Title]Body gives Intro and Title]Body.
                var items = source.Split(new string[] { "[", }, StringSplitOptions.RemoveEmptyEntries);

                foreach (var item in items)
                {
                    var lines = item.Split(new string[] { "]" }, StringSplitOptions.RemoveEmptyEntries);
                    // Title]Body splits into headline Title and body Body, while Title] or A]B]C
                    // does not and is shown whole, brackets included.
                    if (lines.Length == 2)
                    {
                        helpItems.Add(new TextBlock()
                        {
                            Text = lines[0].Trim(),
                            Style = textblockHeadlineStyle,
                        });
                        helpItems.Add(new TextBlock()
                        {
                            Text = lines[1].Trim(),
                            Style = textblockStyle,
                        });
                    }
                    else
                    {
                        helpItems.Add(new TextBlock()
                        {
                            Text = item.Trim(),
                            Style = textblockStyle,
                        });
                    }
                }

                return helpItems;
            }
            else
            {
                return Binding.DoNothing;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
