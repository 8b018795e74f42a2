/*
 * Holds the data a graphs window binds to: the hit and pulse-width buffer lists from the data
 * cache service, two selectable buffer collections for two plots, and eight signal plottables. It
 * subscribes to the service's DataBuffersChanged event in the constructor and unsubscribes in
 * Dispose. Each buffer change re-announces both buffer lists and clears both plot selections. The
 * list of buffer types and the initial selections are built only when a device interface exists at
 * construction. StopAll passes straight through to the service to stop all capturing.
 */
using TelviTia.Shepherd.Config;
using TelneVia.Common.Services.Interfaces;
using TelneVia.Devices.Ltdcx3;
using TelneVia.Devices.Ltdcx3.Measurement;
using TelneVia.LtdcX3Dashboard.Extensions;
using TelneVia.LtdcX3Dashboard.Services.Interfaces;
using ScottPlot;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelneVia.LtdcX3Dashboard.ViewModels
{
    /// <summary>
    /// View model of the graphs window
    /// </summary>
    public class GraphsWindowViewModel : DeviceInterfaceViewModelBase, Interfaces.IGraphsWindowViewModel
    {
        #region ViewModel - Properties

        /// <summary>
        /// Each read asks the data cache service again, so raising PropertyChanged for this name
        /// makes bindings fetch whatever list the service returns at that moment.
        /// </summary>
        public IList<TelviTia.Data.SeriesBuffer<double>> HitsDataCacheBuffers => DataCacheService.GetHitsDataCacheBuffers();
        public IList<TelviTia.Data.SeriesBuffer<double>> PulseWidthDataCacheBuffers => DataCacheService.GetPulseWidthDataCacheBuffers();

        /// <summary>
        /// Holds two entries, hits at index 0 and pulse width at index 1, and stays null when no
        /// device existed at construction, since nothing else in this class fills it.
        /// </summary>
        public IList<PlotBufferType> PlotBufferTypes { get; protected set; }
        /// <summary>
        /// The buffers selected for the first plot; they become null after every data buffer change
        /// until something assigns them again.
        /// </summary>
        private ICollection<TelviTia.Data.SeriesBuffer<double>> plotBuffers1;
        public ICollection<TelviTia.Data.SeriesBuffer<double>> PlotBuffers1
        {
            get => plotBuffers1;
            set => SetProperty(ref plotBuffers1, value);
        }

        private ICollection<TelviTia.Data.SeriesBuffer<double>> plotBuffers2;
        public ICollection<TelviTia.Data.SeriesBuffer<double>> PlotBuffers2
        {
            get => plotBuffers2;
            set => SetProperty(ref plotBuffers2, value);
        }

        /// <summary>
        /// The eight signal plot slots are named by plot (1 or 2) and slot (1 to 4), and this class
        /// only stores them and raises change notifications without assigning them itself.
        /// </summary>
        private PlottableSignal signalPlot1_1;
        public PlottableSignal SignalPlot1_1
        {
            get => signalPlot1_1;
            set => SetProperty(ref signalPlot1_1, value);
        }

        private PlottableSignal signalPlot1_2;
        public PlottableSignal SignalPlot1_2
        {
            get => signalPlot1_2;
            set => SetProperty(ref signalPlot1_2, value);
        }

        private PlottableSignal signalPlot1_3;
        public PlottableSignal SignalPlot1_3
        {
            get => signalPlot1_3;
            set => SetProperty(ref signalPlot1_3, value);
        }

        private PlottableSignal signalPlot1_4;
        public PlottableSignal SignalPlot1_4
        {
            get => signalPlot1_4;
            set => SetProperty(ref signalPlot1_4, value);
        }

        private PlottableSignal signalPlot2_1;
        public PlottableSignal SignalPlot2_1
        {
            get => signalPlot2_1;
            set => SetProperty(ref signalPlot2_1, value);
        }

        private PlottableSignal signalPlot2_2;
        public PlottableSignal SignalPlot2_2
        {
            get => signalPlot2_2;
            set => SetProperty(ref signalPlot2_2, value);
        }

        private PlottableSignal signalPlot2_3;
        public PlottableSignal SignalPlot2_3
        {
            get => signalPlot2_3;
            set => SetProperty(ref signalPlot2_3, value);
        }

        private PlottableSignal signalPlot2_4;
        public PlottableSignal SignalPlot2_4
        {
            get => signalPlot2_4;
            set => SetProperty(ref signalPlot2_4, value);
        }

        #endregion

        #region ViewModel - Services

        public IDataCacheService DataCacheService { get; }

        #endregion

        #region ViewModel - Constructor

        public GraphsWindowViewModel(IDeviceService deviceService, IAssemblyInfoService assemblyInfoService,
            IHelpService helpService, IDataCacheService dataCacheService) : base(deviceService, assemblyInfoService,
                helpService)
        {
            DataCacheService = dataCacheService;
            // The service keeps a reference to this handler until Dispose removes it, so Dispose
            // must run for the view model to stop receiving buffer changes.
            DataCacheService.DataBuffersChanged += OnDataBuffersChanged;

            if (DeviceInterface != null)
            {
                InitPlotBufferTypes();
            }
        }

        #endregion

        #region ViewModel - Methods

        public override void Dispose()
        {
            DataCacheService.DataBuffersChanged -= OnDataBuffersChanged;
            base.Dispose();
        }

        #endregion

        #region ViewModel - EventHandlers

        /// <summary>
        /// Only defers to the base, so the buffer types and plot selections are not rebuilt when
        /// the device changes.
        /// </summary>
        protected override void OnDeviceChanged(object sender, EventArgs e)
        {
            base.OnDeviceChanged(sender, e);
        }

        protected void OnDataBuffersChanged(object sender, EventArgs e)
        {
            // Bindings to both list properties re-read the service, and both plot selections are
            // set to null so that no plot keeps pointing at the previous buffers.
            OnPropertyChanged(nameof(HitsDataCacheBuffers));
            OnPropertyChanged(nameof(PulseWidthDataCacheBuffers));
            PlotBuffers1 = null;
            PlotBuffers2 = null;
        }

        #endregion

        #region ViewModel - Private Methods

        protected void InitPlotBufferTypes()
        {
            PlotBufferTypes = new List<PlotBufferType>()
            {
                new PlotBufferType() { Name = Localization.Strings.GraphsWindowBufferTypeHits, Buffers = HitsDataCacheBuffers },
                new PlotBufferType() { Name = Localization.Strings.GraphsWindowBufferTypePulseWidth, Buffers = PulseWidthDataCacheBuffers }
            };

            // The indexes depend on the order of the two entries above: plot one starts on hits
            // and plot two on pulse width.
            PlotBuffers1 = PlotBufferTypes.ElementAt(0).Buffers;
            PlotBuffers2 = PlotBufferTypes.ElementAt(1).Buffers;
        }

        public void StopAll()
        {
            DataCacheService.StopCapturingAll();
        }

        #endregion

    }
}
