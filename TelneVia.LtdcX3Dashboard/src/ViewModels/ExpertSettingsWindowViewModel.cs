using TelviTia.Data;
using TelneVia.LtdcX3Dashboard.ViewModels.Interfaces;

namespace TelneVia.LtdcX3Dashboard.ViewModels
{
    /// <summary>
    /// View model of the expert settings window; the window sets both flags on a password check.
    /// </summary>
    public class ExpertSettingsWindowViewModel : BindableBase, IExpertSettingsWindowViewModel
    {
        private bool isUnlocked;
        public bool IsUnlocked
        {
            get => isUnlocked;
            set => SetProperty(ref isUnlocked, value);
        }

        private bool isInvalid;
        public bool IsInvalid
        {
            get => isInvalid;
            set => SetProperty(ref isInvalid, value);
        }
    }
}
