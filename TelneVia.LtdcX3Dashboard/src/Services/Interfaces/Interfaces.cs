/*
 * Service contracts for the dashboard's device, cached plot data, saved sessions, configuration
 * file lists and help. IDataCacheService holds separate hit and pulse-width series buffers, set up
 * from an Ltdcx3 device by InitializeDataBuffers, and has a DataBuffersChanged event.
 * IDeviceService hands out the selected Ltdcx3 device and whether it is measuring, and raises
 * separate events for a device change, a measurement state change and a data update.
 */
namespace TelneVia.LtdcX3Dashboard.Services.Interfaces
{
    using TelneVia.LtdcX3Dashboard.Models;
    using TelneVia.Devices.Ltdcx3;
    using System;
    using System.Collections.Generic;
    using TelviTia.Data;
    using TelneVia.Usb;

    public interface IDataCacheService
    {
        event EventHandler DataBuffersChanged;

        uint BufferSize { get; }
        IList<SeriesBuffer<double>> GetHitsDataCacheBuffers();
        IList<SeriesBuffer<double>> GetPulseWidthDataCacheBuffers();

        /// <summary>
        /// Takes the device interface, the same type that IDeviceService.GetDeviceInterface
        /// returns.
        /// </summary>
        void InitializeDataBuffers(Ltdcx3 deviceInterface);

        void ClearDataBuffers();

        void PauseCapturingAll();
        void StartCapturingAll();
        void StopCapturingAll();
    }

    public interface IDeviceService
    {
        event EventHandler DeviceChanged;

        event EventHandler MeasurementStateChanged;

        event EventHandler MeasurementDataUpdated;

        Ltdcx3 GetDeviceInterface();
        PicoProgInfo GetPicoProgInfo();

        bool GetIsMeasuring();


        // Config Stuff
        void Initialize();
        void SelectDeviceInterface(Ltdcx3 device);
        void LoadConfig(string path);
        void LoadDefaultConfig();
        void LoadDefaultConfig(ChipType chipType);
        /// <summary>
        /// The device argument defaults to null, so it may be left out.
        /// </summary>
        void ReInitialize(Ltdcx3 device = null);
        void ResetDeviceSystem();
        void AverageReset();
        /// <summary>
        /// With no argument the timer mode is MeasurementTimerMode.Manual.
        /// </summary>
        void StartMeasurement(MeasurementTimerMode timerMode = MeasurementTimerMode.Manual);
        void StopMeasurement();
        void WriteConfig();
        void ReInit();
        void Stop();
        void InitReset();
        void TdcCalDly1Stm();
        void TdcCalDly2Tri();
        void ReloadFifoRawValue();
        void ReloadStatusRegisters();
        void PowerOnReset();
    }

    public interface ISessionService
    {
        /// <summary>
        /// Load returns a nullable bool, unlike Save, so callers must handle a null outcome besides
        /// true and false.
        /// </summary>
        bool? Load(Ltdcx3 deviceInterface, string filePath);
        bool Save(Ltdcx3 deviceInterface, string filePath);
    }

    public interface IFileSystemService
    {
        /// <summary>
        /// The .cfg files of the presets folder beside the program.
        /// </summary>
        IList<string> GetPresetConfigurationFiles();

        /// <summary>
        /// The recent list kept in the given folder, as one live list that the other methods
        /// update and save.
        /// </summary>
        IList<string> GetRecentConfigurationFiles(string localStoragePath);

        /// <summary>
        /// Puts the path first, without duplicates, keeping at most maxCount paths.
        /// </summary>
        void AddRecentConfigurationFile(string path, uint maxCount);

        void ClearRecentConfigurationFiles();
    }

    public interface IHelpService
    {
        HelpInfo GetHelpInfo();
    }
}
