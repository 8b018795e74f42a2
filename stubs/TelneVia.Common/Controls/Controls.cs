// Stand-in for the maker's common WPF library (TelneVia.Common): its controls, as plain WPF ones.
using System.Windows.Controls;

namespace TelneVia.Common.Controls
{
    public class IconButton : Button
    {
    }

    public class EnumFlagCheckBox : CheckBox
    {
        // A box without content shows the name it was given, the flag it stands for.
        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
            if (Content == null)
            {
                Content = Name;
            }
        }
    }
}
