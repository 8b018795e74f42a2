/*
 * Keeps, for each of the three chip registers, an edited copy beside the copy last read, and fills
 * both from the device whenever the device changes. The commands read from the chip, copy what was
 * read into the edited side, or write one edited register. That register is written together with
 * the device's held values of the other two, and writing is disabled while measuring. Every device
 * call reads all three registers, but only the chosen pair is updated.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TelneVia.Common.Commands;
using TelneVia.Common.Services.Interfaces;
using TelneVia.LtdcX3Dashboard.Models;
using TelneVia.LtdcX3Dashboard.Services.Interfaces;
using TelneVia.LtdcX3Dashboard.ViewModels.Interfaces;

namespace TelneVia.LtdcX3Dashboard.ViewModels
{
    /// <summary>
    /// View model for the register window: the configuration, analog and test registers, each as
    /// edited beside as read from the chip.
    /// </summary>
    public class ConfigRegisterWindowViewModel : DeviceInterfaceViewModelBase, IConfigRegisterWindowViewModel
    {
        #region Properties

        public UiRamRegisterPair ConfigRegisterPair { get; set; } = new UiRamRegisterPair("Config");
        public UiRamRegisterPair AnalogRegisterPair { get; set; } = new UiRamRegisterPair("Analog");
        public UiRamRegisterPair TestRegisterPair { get; set; } = new UiRamRegisterPair("Test");

        #endregion

        #region Commands

        private DelegateCommand<UiRamRegisterPair> readAndTransferCommand;
        public DelegateCommand<UiRamRegisterPair> ReadAndTransferCommand =>
            readAndTransferCommand ?? (readAndTransferCommand = new DelegateCommand<UiRamRegisterPair>(ExecuteReadAndTransferCommand, pair => DeviceInterface != null));

        private DelegateCommand<UiRamRegisterPair> reloadRamRegistersCommand;
        public DelegateCommand<UiRamRegisterPair> ReloadRamRegistersCommand =>
            reloadRamRegistersCommand ?? (reloadRamRegistersCommand = new DelegateCommand<UiRamRegisterPair>(ExecuteReloadRamRegistersCommand, pair => DeviceInterface != null));

        private DelegateCommand<UiRamRegisterPair> writeAllToRamCommand;
        public DelegateCommand<UiRamRegisterPair> WriteAllToRamCommand =>
            writeAllToRamCommand ?? (writeAllToRamCommand = new DelegateCommand<UiRamRegisterPair>(ExecuteWriteAllToRamCommand, pair => DeviceInterface != null && !IsMeasuring));

        #endregion

        #region Constructor

        public ConfigRegisterWindowViewModel(
            IDeviceService deviceService,
            IAssemblyInfoService assemblyInfoService,
            IHelpService helpService)
            : base(deviceService, assemblyInfoService, helpService)
        {
            // Fills the pairs from the device present at construction.
            OnDeviceChanged(this, EventArgs.Empty);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Both sides of each pair start from the new device's registers.
        /// </summary>
        protected override void OnDeviceChanged(object sender, EventArgs e)
        {
            base.OnDeviceChanged(sender, e);
            foreach (var pair in new[] { ConfigRegisterPair, AnalogRegisterPair, TestRegisterPair })
            {
                // Two separate copies, so editing Register changes neither RamRegister nor the
                // device's list. Without a device both are null.
                pair.RamRegister = ChipRegister(pair)?.ToList();
                pair.Register = ChipRegister(pair)?.ToList();
            }
            // Their can-execute tests depend on DeviceInterface.
            ReadAndTransferCommand.RaiseCanExecuteChangedDispatched();
            ReloadRamRegistersCommand.RaiseCanExecuteChangedDispatched();
            WriteAllToRamCommand.RaiseCanExecuteChangedDispatched();
        }

        protected override void OnMeasurementStateChanged(object sender, EventArgs e)
        {
            base.OnMeasurementStateChanged(sender, e);
            // Writing also depends on IsMeasuring.
            WriteAllToRamCommand.RaiseCanExecuteChangedDispatched();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Any pair other than Config and Analog maps to the test register.
        /// </summary>
        private List<byte> ChipRegister(UiRamRegisterPair pair)
        {
            if (pair == ConfigRegisterPair)
                return DeviceInterface?.ConfigRegister;
            return pair == AnalogRegisterPair ? DeviceInterface?.AnalogRegister : DeviceInterface?.TestRegister;
        }

        // Command executor
        private void ExecuteReadAndTransferCommand(UiRamRegisterPair pair)
        {
            ExecuteReloadRamRegistersCommand(pair);
            // RamRegister now holds a fresh read, so both sides match.
            pair.Register = pair.RamRegister.ToList();
        }

        // Command executor
        private void ExecuteReloadRamRegistersCommand(UiRamRegisterPair pair)
        {
            // Reads all three registers; on a dummy nothing is read and the held values stay.
            DeviceInterface.ReloadRamRegisters();
            pair.RamRegister = ChipRegister(pair).ToList();
        }

        // Command executor
        private void ExecuteWriteAllToRamCommand(UiRamRegisterPair pair)
        {
            // Only the chosen register carries edits; the other two are written again with the
            // device's held values. WriteRegisters reads back afterwards, so RamRegister below
            // takes the chip's contents.
            DeviceInterface.WriteRegisters(
                pair == ConfigRegisterPair ? pair.Register : DeviceInterface.ConfigRegister,
                pair == AnalogRegisterPair ? pair.Register : DeviceInterface.AnalogRegister,
                pair == TestRegisterPair ? pair.Register : DeviceInterface.TestRegister);
            pair.RamRegister = ChipRegister(pair).ToList();
        }

        #endregion
    }
}
