using TelviTia.Data;

namespace TelneVia.LtdcX3Dashboard.Models
{
    /// <summary>
    /// State of the help panel: its text and whether it is shown.
    /// </summary>
    public class HelpInfo : BindableBase
    {
        private string text;
        public string Text
        {
            get => text;
            set => SetProperty(ref text, value);
        }

        private bool showHelp;
        public bool ShowHelp
        {
            get => showHelp;
            set => SetProperty(ref showHelp, value);
        }
    }
}
