/*
 * Keeps two shared lists of sixteen double-valued series buffers, one for hits and one for pulse
 * widths, bound to a device's result register. InitializeDataBuffers fills each list only when it
 * is empty and then raises DataBuffersChanged, and ClearDataBuffers stops and empties both lists
 * before raising the same event. The getters hand out the live lists, so subscribers re-read them
 * when the event fires. The Start, Pause and Stop methods fan the same call out to every buffer
 * currently held.
 */
using TelviTia.Data;
using TelneVia.Devices.Ltdcx3;
using TelneVia.LtdcX3Dashboard.Localization;
using TelneVia.LtdcX3Dashboard.Services.Interfaces;
using System;
using System.Collections.Generic;

namespace TelneVia.LtdcX3Dashboard.Services
{
    public class DataCacheService : IDataCacheService
    {
        #region Variables

        /// <summary>
        /// Passed unchanged as the last constructor argument of each of the 32 buffers created in
        /// InitializeDataBuffers.
        /// </summary>
        public uint BufferSize { get; } = 400_000;

        #endregion

        #region Events

        /// <summary>
        /// Raised after every non-null initialization and after every clear, even when
        /// initialization added nothing because the lists were already filled.
        /// </summary>
        public event EventHandler DataBuffersChanged;

        #endregion

        #region Methods

        /// <summary>
        /// A null device does nothing and raises no event. Each list is filled only when empty, so
        /// a second call does not add duplicates, but it also keeps buffers bound to the earlier
        /// device's register.
        /// </summary>
        public void InitializeDataBuffers(Ltdcx3 deviceInterface)
        {
            if (deviceInterface is not null)
            {
                // Eight buffers for channel 1 and then eight for channel 2, so index 0 to 7 is CH1
                // and index 8 to 15 is CH2, for example index 10 is CH2_TOF3.
                if (hitsDataBuffers.Count == 0)
                {
                    hitsDataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeHitsC1S1, deviceInterface.ResultRegister, "CH1_TOF1", BufferSize));
                    hitsDataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeHitsC1S2, deviceInterface.ResultRegister, "CH1_TOF2", BufferSize));
                    hitsDataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeHitsC1S3, deviceInterface.ResultRegister, "CH1_TOF3", BufferSize));
                    hitsDataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeHitsC1S4, deviceInterface.ResultRegister, "CH1_TOF4", BufferSize));
                    hitsDataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeHitsC1S5, deviceInterface.ResultRegister, "CH1_TOF5", BufferSize));
                    hitsDataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeHitsC1S6, deviceInterface.ResultRegister, "CH1_TOF6", BufferSize));
                    hitsDataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeHitsC1S7, deviceInterface.ResultRegister, "CH1_TOF7", BufferSize));
                    hitsDataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeHitsC1S8, deviceInterface.ResultRegister, "CH1_TOF8", BufferSize));

                    hitsDataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeHitsC2S1, deviceInterface.ResultRegister, "CH2_TOF1", BufferSize));
                    hitsDataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeHitsC2S2, deviceInterface.ResultRegister, "CH2_TOF2", BufferSize));
                    hitsDataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeHitsC2S3, deviceInterface.ResultRegister, "CH2_TOF3", BufferSize));
                    hitsDataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeHitsC2S4, deviceInterface.ResultRegister, "CH2_TOF4", BufferSize));
                    hitsDataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeHitsC2S5, deviceInterface.ResultRegister, "CH2_TOF5", BufferSize));
                    hitsDataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeHitsC2S6, deviceInterface.ResultRegister, "CH2_TOF6", BufferSize));
                    hitsDataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeHitsC2S7, deviceInterface.ResultRegister, "CH2_TOF7", BufferSize));
                    hitsDataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeHitsC2S8, deviceInterface.ResultRegister, "CH2_TOF8", BufferSize));
                }

                // Filled in the same CH1-then-CH2 order as the hits list, so index i here matches
                // index i there.
                if (pulseWidthDataBuffers.Count == 0)
                {
                    pulseWidthDataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeHitsC1S1, deviceInterface.ResultRegister, "CH1_PW1", BufferSize));
                    pulseWidthDataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeHitsC1S2, deviceInterface.ResultRegister, "CH1_PW2", BufferSize));
                    pulseWidthDataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeHitsC1S3, deviceInterface.ResultRegister, "CH1_PW3", BufferSize));
                    pulseWidthDataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeHitsC1S4, deviceInterface.ResultRegister, "CH1_PW4", BufferSize));
                    pulseWidthDataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeHitsC1S5, deviceInterface.ResultRegister, "CH1_PW5", BufferSize));
                    pulseWidthDataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeHitsC1S6, deviceInterface.ResultRegister, "CH1_PW6", BufferSize));
                    pulseWidthDataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeHitsC1S7, deviceInterface.ResultRegister, "CH1_PW7", BufferSize));
                    pulseWidthDataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeHitsC1S8, deviceInterface.ResultRegister, "CH1_PW8", BufferSize));

                    pulseWidthDataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeHitsC2S1, deviceInterface.ResultRegister, "CH2_PW1", BufferSize));
                    pulseWidthDataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeHitsC2S2, deviceInterface.ResultRegister, "CH2_PW2", BufferSize));
                    pulseWidthDataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeHitsC2S3, deviceInterface.ResultRegister, "CH2_PW3", BufferSize));
                    pulseWidthDataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeHitsC2S4, deviceInterface.ResultRegister, "CH2_PW4", BufferSize));
                    pulseWidthDataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeHitsC2S5, deviceInterface.ResultRegister, "CH2_PW5", BufferSize));
                    pulseWidthDataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeHitsC2S6, deviceInterface.ResultRegister, "CH2_PW6", BufferSize));
                    pulseWidthDataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeHitsC2S7, deviceInterface.ResultRegister, "CH2_PW7", BufferSize));
                    pulseWidthDataBuffers.Add(new SeriesBuffer<double>(Strings.GraphsTypeHitsC2S8, deviceInterface.ResultRegister, "CH2_PW8", BufferSize));
                }

                // Uses the null-conditional call, so with no subscribers nothing is invoked.
                DataBuffersChanged?.Invoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// Returns the stored list itself, not a copy, so a caller's reference sees later clears
        /// and refills and any change it makes affects the cache.
        /// </summary>
        public IList<SeriesBuffer<double>> GetHitsDataCacheBuffers()
        {
            return hitsDataBuffers;
        }

        /// <summary>
        /// Also the live list, with the same index layout as the hits list.
        /// </summary>
        public IList<SeriesBuffer<double>> GetPulseWidthDataCacheBuffers()
        {
            return pulseWidthDataBuffers;
        }

        /// <summary>
        /// After this, both lists are empty, so the next InitializeDataBuffers call rebuilds all 32
        /// buffers.
        /// </summary>
        public void ClearDataBuffers()
        {
            // Stops the buffers while they are still in the lists, because after Clear they can no
            // longer be reached from here.
            StopCapturingAll();
            hitsDataBuffers.Clear();
            pulseWidthDataBuffers.Clear();
            DataBuffersChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// On empty lists, before initialization or after a clear, ForEach calls nothing.
        /// </summary>
        public void StartCapturingAll()
        {
            hitsDataBuffers.ForEach(buffer => buffer.Start());
            pulseWidthDataBuffers.ForEach(buffer => buffer.Start());
        }

        /// <summary>
        /// Applies Pause to every held buffer, hits first and then pulse widths.
        /// </summary>
        public void PauseCapturingAll()
        {
            hitsDataBuffers.ForEach(buffer => buffer.Pause());
            pulseWidthDataBuffers.ForEach(buffer => buffer.Pause());
        }

        /// <summary>
        /// Also called by ClearDataBuffers before the lists are emptied.
        /// </summary>
        public void StopCapturingAll()
        {
            hitsDataBuffers.ForEach(buffer => buffer.Stop());
            pulseWidthDataBuffers.ForEach(buffer => buffer.Stop());
        }

        #endregion

        #region Private

        /// <summary>
        /// Static, so every instance of this service shares these two lists, and initializing or
        /// clearing through one instance changes what all the others return.
        /// </summary>
        private static List<SeriesBuffer<double>> hitsDataBuffers = new();
        private static List<SeriesBuffer<double>> pulseWidthDataBuffers = new();

        #endregion
    }
}
