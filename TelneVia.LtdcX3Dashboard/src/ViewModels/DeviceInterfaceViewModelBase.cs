/*
 * Shared base for view models that act on the current Ltdcx3 device. It mirrors two pieces of
 * state held by IDeviceService, the current device interface and whether a measurement is running.
 * It reads them once in the constructor and again whenever the service raises DeviceChanged or
 * MeasurementStateChanged. Each change re-raises CanExecuteChanged on the guarded commands, which
 * forward to service methods. Most guards require a device, no running measurement and a non-dummy
 * device. Dispose unhooks the service events; until it is called the service's handler list keeps
 * this view model referenced.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Data;

using TelneVia.Common.Commands;
using TelneVia.Common.Services.Interfaces;
using TelneVia.LtdcX3Dashboard.Models;
using TelneVia.LtdcX3Dashboard.Services.Interfaces;
using TelneVia.Usb;
using TelneVia.Usb.PicoProg;
using TelneVia.Devices.Ltdcx3;

namespace TelneVia.LtdcX3Dashboard.ViewModels
{
    public class DeviceInterfaceViewModelBase : ViewModelBase
    {
        #region Members

        /// <summary>
        /// Lock registered with WPF for the Devices collection in the constructor.
        /// </summary>
        private object devicesLock = new object();
        private Ltdcx3 deviceInterface;
        public bool isMeasuring;

        private DelegateCommand writeConfigCommand;
        private DelegateCommand systemResetCommand;
        private DelegateCommand averageResetCommand;
        private DelegateCommand reInitCommand;
        private DelegateCommand stopCommand;
        private DelegateCommand initResetCommand;
        private DelegateCommand tdcCalDly1StmCommand;
        private DelegateCommand tdcCalDly2TriCommand;
        private DelegateCommand reloadFifoRawValueCommand;
        private DelegateCommand reloadStatusRegistersCommand;
        private DelegateCommand powerOnResetCommand;
        private DelegateCommand<MeasurementTimerMode> startMeasurementCommand;
        private DelegateCommand stopMeasurementCommand;
        private DelegateCommand reinitializeChipCommand;

        #endregion

        #region Properties

        public PicoProgInfo PicoProgInfo { get; }
        /// <summary>
        /// Returns the collection of the static SharedDeviceManager, so every instance of this
        /// class sees the same device list.
        /// </summary>
        public ObservableCollection<Ltdcx3> Devices { get { return Ltdcx3.SharedDeviceManager.Devices; } }            
            
        public MeasurementTimerMode DefaultMeasurementTimerMode => MeasurementTimerMode.InternalHighPerformance;

        public Ltdcx3 DeviceInterface
        {
            get => deviceInterface;
            protected set
            {
                // The refresh runs only when SetProperty reports a change, so reassigning the same
                // device does not re-query the command states.
                if (SetProperty(ref deviceInterface, value))
                {
                    // ReinitializeChipCommand has no guard, so it is not raised here.
                    WriteConfigCommand.RaiseCanExecuteChangedDispatched();
                    SystemResetCommand.RaiseCanExecuteChangedDispatched();
                    AverageResetCommand.RaiseCanExecuteChangedDispatched();
                    ReInitCommand.RaiseCanExecuteChangedDispatched();
                    StopCommand.RaiseCanExecuteChangedDispatched();
                    InitResetCommand.RaiseCanExecuteChangedDispatched();
                    TdcCalDly1StmCommand.RaiseCanExecuteChangedDispatched();
                    TdcCalDly2TriCommand.RaiseCanExecuteChangedDispatched();
                    ReloadFifoRawValueCommand.RaiseCanExecuteChangedDispatched();
                    PowerOnResetCommand.RaiseCanExecuteChangedDispatched();
                    ReloadStatusRegistersCommand.RaiseCanExecuteChangedDispatched();
                    StartMeasurementCommand.RaiseCanExecuteChangedDispatched();
                    StopMeasurementCommand.RaiseCanExecuteChangedDispatched();

                    // Set processed property
                    OnPropertyChanged(nameof(SelectedDevice));
                }
            }
        }

        public bool IsMeasuring
        {
            get => isMeasuring;
            protected set
            {
                // AverageResetCommand is not refreshed here because its guard does not depend on
                // IsMeasuring.
                if (SetProperty(ref isMeasuring, value))
                {
                    WriteConfigCommand.RaiseCanExecuteChangedDispatched();
                    SystemResetCommand.RaiseCanExecuteChangedDispatched();
                    ReInitCommand.RaiseCanExecuteChangedDispatched();
                    StopCommand.RaiseCanExecuteChangedDispatched();
                    InitResetCommand.RaiseCanExecuteChangedDispatched();
                    TdcCalDly1StmCommand.RaiseCanExecuteChangedDispatched();
                    TdcCalDly2TriCommand.RaiseCanExecuteChangedDispatched();
                    ReloadFifoRawValueCommand.RaiseCanExecuteChangedDispatched();
                    PowerOnResetCommand.RaiseCanExecuteChangedDispatched();
                    ReloadStatusRegistersCommand.RaiseCanExecuteChangedDispatched();
                    StartMeasurementCommand.RaiseCanExecuteChangedDispatched();
                    StopMeasurementCommand.RaiseCanExecuteChangedDispatched();
                }
            }
        }

        /// <summary>
        /// The setter stores nothing itself; it asks the service to switch devices. The new value
        /// only appears after the service raises DeviceChanged, which leads through OnDeviceChanged
        /// to the DeviceInterface setter and its SelectedDevice notification.
        /// </summary>
        public Ltdcx3 SelectedDevice
        {
            get => DeviceInterface;
            set => DeviceService.SelectDeviceInterface(value);
        }

        /// <summary>
        /// Derived from DeviceInterface and never announced on its own. The command guards read it
        /// each time CanExecute is re-evaluated, which the DeviceInterface setter triggers.
        /// </summary>
        public bool IsDummy => DeviceInterface?.IsDummy ?? false;

        /// <summary>
        /// Each command is created on first access and then cached. DeviceService must already be
        /// set at that point, because the method group is bound to the service instance at
        /// creation. This is why the constructor assigns DeviceService before setting
        /// DeviceInterface, whose setter touches these commands.
        /// </summary>
        public DelegateCommand WriteConfigCommand => writeConfigCommand ?? (writeConfigCommand = new DelegateCommand(DeviceService.WriteConfig, () => DeviceInterface != null && !IsMeasuring && !IsDummy));
        public DelegateCommand SystemResetCommand => systemResetCommand ?? (systemResetCommand = new DelegateCommand(DeviceService.ResetDeviceSystem, () => DeviceInterface != null && !IsMeasuring && !IsDummy));
        /// <summary>
        /// Unlike the others, this guard does not check IsMeasuring, so an average reset stays
        /// available during a measurement.
        /// </summary>
        public DelegateCommand AverageResetCommand => averageResetCommand ?? (averageResetCommand = new DelegateCommand(DeviceService.AverageReset, () => DeviceInterface != null && !IsDummy));
        public DelegateCommand ReInitCommand => reInitCommand ?? (reInitCommand = new DelegateCommand(DeviceService.ReInit, () => DeviceInterface != null && !IsMeasuring && !IsDummy));
        public DelegateCommand StopCommand => stopCommand ?? (stopCommand = new DelegateCommand(DeviceService.Stop, () => DeviceInterface != null && !IsMeasuring && !IsDummy));
        public DelegateCommand InitResetCommand => initResetCommand ?? (initResetCommand = new DelegateCommand(DeviceService.InitReset, () => DeviceInterface != null && !IsMeasuring && !IsDummy));
        public DelegateCommand TdcCalDly1StmCommand => tdcCalDly1StmCommand ?? (tdcCalDly1StmCommand = new DelegateCommand(DeviceService.TdcCalDly1Stm, () => DeviceInterface != null && !IsMeasuring && !IsDummy));
        public DelegateCommand TdcCalDly2TriCommand => tdcCalDly2TriCommand ?? (tdcCalDly2TriCommand = new DelegateCommand(DeviceService.TdcCalDly2Tri, () => DeviceInterface != null && !IsMeasuring && !IsDummy));
        public DelegateCommand ReloadFifoRawValueCommand => reloadFifoRawValueCommand ?? (reloadFifoRawValueCommand = new DelegateCommand(DeviceService.ReloadFifoRawValue, () => DeviceInterface != null && !IsMeasuring && !IsDummy));
        public DelegateCommand ReloadStatusRegistersCommand => reloadStatusRegistersCommand ?? (reloadStatusRegistersCommand = new DelegateCommand(DeviceService.ReloadStatusRegisters, () => DeviceInterface != null && !IsMeasuring && !IsDummy));
        public DelegateCommand PowerOnResetCommand => powerOnResetCommand ?? (powerOnResetCommand = new DelegateCommand(DeviceService.PowerOnReset, () => DeviceInterface != null && !IsMeasuring && !IsDummy));
        /// <summary>
        /// The guard ignores the timer-mode argument; only device and measurement state decide.
        /// </summary>
        public DelegateCommand<MeasurementTimerMode> StartMeasurementCommand => startMeasurementCommand ?? (startMeasurementCommand = new DelegateCommand<MeasurementTimerMode>(DeviceService.StartMeasurement, (MeasurementTimerMode timerMode) => DeviceInterface != null && !IsMeasuring && !IsDummy));
        /// <summary>
        /// The guard is inverted relative to the others: it needs a measurement to be running.
        /// </summary>
        public DelegateCommand StopMeasurementCommand => stopMeasurementCommand ?? (stopMeasurementCommand = new DelegateCommand(DeviceService.StopMeasurement, () => DeviceInterface != null && IsMeasuring && !IsDummy));
        /// <summary>
        /// Created without a CanExecute predicate, so it stays enabled even when no device is
        /// selected.
        /// </summary>
        public DelegateCommand ReinitializeChipCommand => reinitializeChipCommand ?? (reinitializeChipCommand = new DelegateCommand(ExecuteReinitializeCommand));

        internal IDeviceService DeviceService { get; private set; }

        #endregion

        #region Constructor

        public DeviceInterfaceViewModelBase(
            IDeviceService deviceService,
            IAssemblyInfoService assemblyInfoService,
            IHelpService helpService)
            : base(assemblyInfoService, helpService)
        {
            DeviceService = deviceService;

            // WPF takes devicesLock when it reads Devices for bindings; writers on other threads
            // must hold the same lock for the synchronization to apply.
            BindingOperations.EnableCollectionSynchronization(Devices, devicesLock);

            // Subscribing before the initial reads means a change that lands in between is still
            // picked up, either by the read or by the handler.
            DeviceService.DeviceChanged += OnDeviceChanged;
            DeviceService.MeasurementStateChanged += OnMeasurementStateChanged;

            // Read only once; it is not refreshed when the device changes.
            PicoProgInfo = DeviceService.GetPicoProgInfo();
            // Assigned through the properties so the change notifications and command refreshes
            // run for the initial state too.
            DeviceInterface = DeviceService.GetDeviceInterface();
            IsMeasuring = DeviceService.GetIsMeasuring();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Overrides must call this base method, or the service keeps invoking handlers on a
        /// disposed view model.
        /// </summary>
        public virtual void Dispose()
        {
            DeviceService.DeviceChanged -= OnDeviceChanged;
            DeviceService.MeasurementStateChanged -= OnMeasurementStateChanged;
        }

        /// <summary>
        /// The handler ignores the event arguments and re-queries the service, so it always applies
        /// the service's current device.
        /// </summary>
        protected virtual void OnDeviceChanged(object sender, EventArgs e)
        {
            DeviceInterface = DeviceService.GetDeviceInterface();
        }

        protected virtual void OnMeasurementStateChanged(object sender, EventArgs e)
        {
            IsMeasuring = DeviceService.GetIsMeasuring();
        }

        // Command executor
        private void ExecuteReinitializeCommand()
        {
            DeviceService.ReInitialize(null);
        }

        #endregion
    }
}
