/*
 * Root view model that reads application identity (title, product name, file version, local
 * storage path) from IAssemblyInfoService once in the constructor. It also reads a HelpInfo object
 * from IHelpService. Its two commands show or hide help text by changing members of that HelpInfo
 * instance rather than replacing it. Views bound to HelpInfo.Text or ShowHelp therefore update
 * only if HelpInfo itself raises change notifications.
 */
using TelviTia.Common.Utilities;
using TelviTia.Data;

using TelneVia.Common.Commands;
using TelneVia.Common.Services.Interfaces;
using TelneVia.LtdcX3Dashboard.Models;
using TelneVia.LtdcX3Dashboard.Services.Interfaces;

namespace TelneVia.LtdcX3Dashboard.ViewModels
{
    public class ViewModelBase : BindableBase
    {
        #region Members

        private DelegateCommand<string> showInformationCommand;
        private DelegateCommand hideInformationCommand;

        #endregion

        #region Properties

        public string AppTitle { get; }
        public string AppName { get; }
        public string AppVersion { get; }
        public string LocalStoragePath { get; }
        public HelpInfo HelpInfo { get; }

        /// <summary>
        /// Created on first access and cached, so every binding shares one command instance.
        /// </summary>
        public DelegateCommand<string> ShowInformationCommand => showInformationCommand ?? (showInformationCommand = new DelegateCommand<string>(ExecuteShowInformationCommand));
        public DelegateCommand HideInformationCommand => hideInformationCommand ?? (hideInformationCommand = new DelegateCommand(ExecuteHideInformationCommand));

        protected IAssemblyInfoService AssemblyInfoService { get; private set; }
        protected IHelpService HelpService { get; private set; }

        #endregion

        #region Constructor

        public ViewModelBase(
            IAssemblyInfoService assemblyInfoService,
            IHelpService helpService)
        {
            AssemblyInfoService = assemblyInfoService;
            HelpService = helpService;

            // Both services must be non-null here; a null argument throws NullReferenceException
            // in the constructor.
            HelpInfo = HelpService.GetHelpInfo();

            AppTitle = AssemblyInfoService.GetEntryAssemblyTitle();
            // Product name and file version come from two separate calls to
            // GetEntryAssemblyFileVersionInfo.
            AppName = AssemblyInfoService.GetEntryAssemblyFileVersionInfo().ProductName;
            AppVersion = AssemblyInfoService.GetEntryAssemblyFileVersionInfo().FileVersion;
            LocalStoragePath = AssemblyInfoService.GetLocalStoragePath();
        }

        #endregion

        #region Methods

        // Command executor
        public void ExecuteShowInformationCommand(string param)
        {
            // The text is set before ShowHelp so it is already in place when the help becomes
            // visible.
            HelpInfo.Text = param;
            HelpInfo.ShowHelp = true;
        }

        // Command executor
        public void ExecuteHideInformationCommand()
        {
            // Only the flag is cleared; Text keeps the last value until the next show command.
            HelpInfo.ShowHelp = false;
        }
        #endregion
    }
}
