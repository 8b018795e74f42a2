// Stand-in for the maker's common WPF library (TelneVia.Common): its controls, as plain WPF ones.
using System.Windows.Controls;

namespace TelneVia.Common.Controls
{
    public class IconButton : Button
    {
    }

    public class EnumFlagCheckBox : CheckBox
    {
    }
}
