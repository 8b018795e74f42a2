/*
 * Holds one selected device and runs its measurement on a background thread, which raises
 * MeasurementDataUpdated after each read. measurementLock guards isMeasuring and measurementThread
 * together with the device's own start and stop. EndMeasurement checks isMeasuring, so
 * StopMeasurement, SelectDeviceInterface and the Manual-mode thread can all reach it while the
 * device stops only once. Without a device every forwarded call does nothing.
 */
using System;
using System.Linq;
using System.Threading;
using TelviTia.Shepherd.Config;
using TelneVia.Devices.Ltdcx3;
using TelneVia.LtdcX3Dashboard.Models;
using TelneVia.LtdcX3Dashboard.Services.Interfaces;
using TelneVia.Usb;

namespace TelneVia.LtdcX3Dashboard.Services
{
    /// <summary>
    /// Provides the selected LTDCX3 device, its commands and its measurement. The events are raised
    /// on the measurement thread.
    /// </summary>
    public class DeviceService : IDeviceService
    {
        #region DeviceService - Members

        /// <summary>
        /// Time between two reads in InternalEconomic mode.
        /// </summary>
        private const int EconomicIntervalMs = 500;

        private readonly object measurementLock = new object();
        /// <summary>
        /// A manual-reset event stays set until StartMeasurement resets it, so a stop requested
        /// before the thread begins waiting is not lost.
        /// </summary>
        private readonly ManualResetEvent stopRequested = new ManualResetEvent(false);
        private Ltdcx3 device;
        private Thread measurementThread;
        private bool isMeasuring;

        private IDataCacheService DataCacheService { get; }

        #endregion

        #region DeviceService - Events

        public event EventHandler DeviceChanged;
        public event EventHandler MeasurementStateChanged;
        public event EventHandler MeasurementDataUpdated;

        #endregion

        #region DeviceService - Constructor

        public DeviceService(IDataCacheService dataCacheService)
        {
            DataCacheService = dataCacheService;
        }

        #endregion

        #region DeviceService - Methods

        public Ltdcx3 GetDeviceInterface() => device;
        public PicoProgInfo GetPicoProgInfo() => device?.PicoProgInfo;
        public bool GetIsMeasuring() => isMeasuring;

        /// <summary>
        /// Scans for boards and selects the first. Without a board, a dummy device is listed when
        /// the settings allow it.
        /// </summary>
        public void Initialize()
        {
            var manager = Ltdcx3.SharedDeviceManager;
            manager.Scan();
            // A dummy is added only when the scan found no board.
            if (manager.Devices.Count == 0 && Settings.AllowDummyDevice)
                manager.Devices.Add(new Ltdcx3());
            // With no board and no dummy, this selects null.
            SelectDeviceInterface(manager.Devices.FirstOrDefault());
        }

        /// <summary>
        /// Stops a running measurement, sets up the data cache buffers for the device and raises
        /// DeviceChanged.
        /// </summary>
        public void SelectDeviceInterface(Ltdcx3 device)
        {
            // The thread is joined before the field changes, so no read is running while the
            // buffers are cleared and set up again.
            StopMeasurement();
            DataCacheService.ClearDataBuffers();
            this.device = device;
            DataCacheService.InitializeDataBuffers(device);
            DeviceChanged?.Invoke(this, EventArgs.Empty);
        }

        public void LoadConfig(string path) => device?.LoadConfig(path);
        public void LoadDefaultConfig() => device?.LoadDefaultConfig(device.ChipType);
        public void LoadDefaultConfig(ChipType chipType) => device?.LoadDefaultConfig(chipType);
        public void ReInitialize(Ltdcx3 device = null) => (device ?? this.device)?.Reinitialize();
        public void ResetDeviceSystem() => device?.SystemReset();
        public void AverageReset() => device?.AverageReset();
        public void WriteConfig() => device?.WriteConfig();
        public void ReInit() => device?.ReInit();
        public void Stop() => device?.Stop();
        public void InitReset() => device?.InitReset();
        public void TdcCalDly1Stm() => device?.TdcCalDly1Stm();
        public void TdcCalDly2Tri() => device?.TdcCalDly2Tri();
        public void ReloadFifoRawValue() => device?.ReloadFifoRawValue();
        public void ReloadStatusRegisters() => device?.ReloadStatusRegisters();
        public void PowerOnReset() => device?.PowerOnReset();

        /// <summary>
        /// Starts the device, the capture into the data cache and the reads: back to back
        /// (InternalHighPerformance), every EconomicIntervalMs (InternalEconomic) or a single read
        /// after which the measurement ends (Manual).
        /// </summary>
        public void StartMeasurement(MeasurementTimerMode timerMode = MeasurementTimerMode.Manual)
        {
            lock (measurementLock)
            {
                // A second start while measuring is ignored.
                if (device == null || isMeasuring)
                    return;

                device.StartMeasurement();
                DataCacheService.StartCapturingAll();
                stopRequested.Reset();
                isMeasuring = true;
                // A background thread does not keep the process alive.
                measurementThread = new Thread(() => Measure(device, timerMode)) { IsBackground = true, Name = "Measurement" };
                measurementThread.Start();
            }
            // Raised outside the lock, so handlers do not run while it is held.
            MeasurementStateChanged?.Invoke(this, EventArgs.Empty);
        }

        public void StopMeasurement()
        {
            // Copied first, because the thread may clear the field in EndMeasurement.
            Thread thread = measurementThread;
            stopRequested.Set();
            // Join waits for the current read to finish. When a MeasurementDataUpdated handler
            // calls this on the measurement thread, the join is skipped, since a thread joining
            // itself never returns.
            if (thread != null && thread != Thread.CurrentThread)
                thread.Join();
            EndMeasurement();
        }

        #endregion

        #region DeviceService - Private Methods

        private void Measure(Ltdcx3 device, MeasurementTimerMode timerMode)
        {
            do
            {
                device.ReadResults();
                MeasurementDataUpdated?.Invoke(this, EventArgs.Empty);
            }
            // WaitOne returns true once a stop is set. With 0 it only polls, so
            // InternalHighPerformance reads back to back, InternalEconomic waits up to 500 ms, and
            // Manual leaves after one read.
            while (timerMode != MeasurementTimerMode.Manual
                && !stopRequested.WaitOne(timerMode == MeasurementTimerMode.InternalEconomic ? EconomicIntervalMs : 0));

            // In Manual mode the thread ends the measurement itself.
            if (timerMode == MeasurementTimerMode.Manual)
                EndMeasurement();
        }

        private void EndMeasurement()
        {
            lock (measurementLock)
            {
                // Makes repeated calls do nothing.
                if (!isMeasuring)
                    return;

                // Cleared so a later StopMeasurement has no thread to join.
                measurementThread = null;
                device.StopMeasurement();
                DataCacheService.StopCapturingAll();
                isMeasuring = false;
            }
            MeasurementStateChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion
    }
}
