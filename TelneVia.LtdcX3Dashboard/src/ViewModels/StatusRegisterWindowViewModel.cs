/*
 * Window view model that inherits device tracking and all device commands from
 * DeviceInterfaceViewModelBase. It also keeps a dialog service and a notification service that
 * derived classes can read. Its OnDeviceChanged override only delegates to the base handler, so
 * device switches still update DeviceInterface and re-evaluate the commands.
 */
using System;

using TelneVia.Common.Services.Interfaces;
using TelneVia.LtdcX3Dashboard.Services.Interfaces;
using TelneVia.LtdcX3Dashboard.ViewModels.Interfaces;

namespace TelneVia.LtdcX3Dashboard.ViewModels
{
    public class StatusRegisterWindowViewModel : DeviceInterfaceViewModelBase, IStatusRegisterWindowViewModel
    {
        /// <summary>
        /// The private setter means only this constructor assigns it, while subclasses can read it.
        /// </summary>
        protected IDialogService DialogService
        {
            get;
            private set;
        }
    
        protected INotificationService NotificationService
        {
            get;
            private set;
        }

        public StatusRegisterWindowViewModel(
            IDeviceService deviceService,
            IAssemblyInfoService assemblyInfoService,
            IHelpService helpService,
            INotificationService notificationService,
            IDialogService dialogService)
            : base(deviceService, assemblyInfoService, helpService)
        {
            DialogService = dialogService;
            NotificationService = notificationService;
        }

        protected override void OnDeviceChanged(object sender, EventArgs e)
        {
            // Removing this base call would stop DeviceInterface and the command states from
            // following the service.
            base.OnDeviceChanged(sender, e);
        }
    }
}
