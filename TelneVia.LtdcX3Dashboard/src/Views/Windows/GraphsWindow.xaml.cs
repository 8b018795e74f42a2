/*
 * Hosts two stacked ScottPlot signal charts. Each chart has four combo-box slots: ids 1–4 belong
 * to the upper plot and 5–8 to the lower one, and each slot picks a SeriesBuffer<double> to draw.
 * Picking a buffer creates a PlottableSignal over its data and stores it in the matching
 * view-model slot, and the id ties together combo box, plot, colour and slot. On each measurement
 * update from the device service, every selected signal's drawn range is moved to its buffer's End
 * and both plots are re-rendered on the UI thread; updates the drawing mutex refuses are dropped.
 * Check boxes switch between auto-fitting the axes, following live data and keeping both plots' X
 * ranges matched, and Settings.DisposeWindows decides whether buffers and graphs are reset on
 * device change or on close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TelneVia.Devices.Ltdcx3;
using TelneVia.LtdcX3Dashboard.ViewModels.Interfaces;
using TelneVia.LtdcX3Dashboard.ViewModels;
using TelneVia.LtdcX3Dashboard.Services.Interfaces;
using System.Windows.Media;
using TelviTia.Scheduling.TimeScheduler;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using TelneVia.Common.Controls;
using System.Windows.Media.Animation;
using TelviTia.Shepherd.Config;
using TelviTia.Data;
using Color = System.Drawing.Color;

namespace TelneVia.LtdcX3Dashboard.Views.Windows
{
    /// <summary>
    /// Interaction logic for GraphsWindow.xaml
    /// </summary>
    public partial class GraphsWindow : Window
    {
        /// <summary>
        /// The eight slot selectors, filled in Window_Loaded in id order so that the combo box for
        /// id n is cbos[n - 1].
        /// </summary>
        List<ComboBox> cbos;

        #region Properties
        /// <summary>
        /// The view model lives in DataContext, so XAML bindings and this code work on one
        /// instance.
        /// </summary>
        IGraphsWindowViewModel ViewModel
        {
            get => (IGraphsWindowViewModel) DataContext;
            set => DataContext = value;
        }

        /// <summary>
        /// Null when the view model does not derive from DeviceInterfaceViewModelBase; the three
        /// properties below depend on it being set.
        /// </summary>
        DeviceInterfaceViewModelBase DeviceInterfaceViewModel => ViewModel as DeviceInterfaceViewModelBase;

        IDeviceService DeviceInterfaceService => DeviceInterfaceViewModel.DeviceService;
        IDataCacheService DataCacheService => ViewModel.DataCacheService;
        Ltdcx3 DeviceInterface => DeviceInterfaceViewModel.DeviceInterface;

        #endregion

        /// <summary>
        /// System.Drawing colours, the type the ScottPlot calls below take; GetColorById hands them
        /// out by slot.
        /// </summary>
        Color yellow = Color.FromArgb(204, 204, 20);
        Color red = Color.FromArgb(204, 20, 20);
        Color green = Color.FromArgb(20, 204, 87);
        Color blue = Color.FromArgb(22, 154, 204);
        Color secondary900 = Color.FromArgb(39, 66, 56);

        /// <summary>
        /// Highest slot id; ids run from 1 to maxId, four per plot.
        /// </summary>
        const int maxId = 8;

        // Synchronize our (slow) drawing tasks
        DelayedMutex drawingMutex = new DelayedMutex(0.300);

        /// <summary>
        /// Cleared while one plot's X range is being copied to the other, so that an AxisChanged
        /// raised on the target during that copy does not copy straight back.
        /// </summary>
        bool enableAxisChangePlot1 = true;
        bool enableAxisChangePlot2 = true;

        // Kept so that a window closed for good can leave the services' events
        EventHandler dataBuffersChanged;
        EventHandler measurementDataUpdated;

        /// <summary>
        /// InitializeComponent runs first so the named controls exist before the view model is
        /// assigned as DataContext.
        /// </summary>
        public GraphsWindow(IGraphsWindowViewModel viewModel)
        {
            InitializeComponent();

            ViewModel = viewModel;
        }

        #region Events

        /// <summary>
        /// Wires the window to the services once the XAML controls exist, which the cbos list
        /// needs.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            cbos = new List<ComboBox>()
            {
                cboPlot1_1, cboPlot1_2, cboPlot1_3, cboPlot1_4,
                cboPlot2_1, cboPlot2_2, cboPlot2_3, cboPlot2_4
            };

            // Configuring the initial window behavior
            if (!Settings.DisposeWindows)
                DeviceInterfaceService.DeviceChanged += (s, b) => Application.Current?.Dispatcher?.Invoke(() =>
                    {
                        // Clearing each selection raises SelectionChanged, which removes that
                        // slot's signal from its plot before the buffers are reset.
                        cbos.ForEach(c => c.SelectedItem = null);

                        DisposeBuffers();

                        // The controls stay disabled while no device is attached.
                        pnlMain.IsEnabled = DeviceInterface != null;
                    }
                );

            // Initialize plot
            if (ViewModel.HitsDataCacheBuffers.Count > 0)
                InitPlot(plot1);

            if (ViewModel.PulseWidthDataCacheBuffers.Count > 0)
                InitPlot(plot2);

            // When the cache rebuilds its buffers, the first two buffer types feed the upper and
            // lower plot; with fewer than two types both lists stay null.
            DataCacheService.DataBuffersChanged += dataBuffersChanged = (s, i) =>
            {
                ViewModel.PlotBuffers1 = null;
                ViewModel.PlotBuffers2 = null;

                if (ViewModel.PlotBufferTypes != null && ViewModel.PlotBufferTypes.Count >= 2)
                {
                    ViewModel.PlotBuffers1 = ViewModel.PlotBufferTypes[0].Buffers;
                    ViewModel.PlotBuffers2 = ViewModel.PlotBufferTypes[1].Buffers;

                    // The first upper slot is preselected only when the first type has at least
                    // four buffers, and the first lower slot only when the second type has at
                    // least ten.
                    if (ViewModel.PlotBuffers1.Count >= 4)
                        cboPlot1_1.SelectedIndex = 0;

                    if (ViewModel.PlotBuffers2.Count >= 10)
                        cboPlot2_1.SelectedIndex = 0;
                }
            };

            DeviceInterfaceService.MeasurementDataUpdated += measurementDataUpdated = (s, m) =>
            {
                // If the mutex refuses, this update is dropped rather than queued; a later draw
                // still shows the newest data, since UpdateSignal reads buf.End when it runs.
                if (!drawingMutex.Begin())
                    return;

                // Drawing touches WPF controls, so it is posted to the dispatcher, and the mutex
                // is released only after both plots have rendered.
                Application.Current?.Dispatcher?.InvokeAsync(() =>
                {
                    cbos.ForEach(UpdateSignal);

                    plot1.Render(true, false, false, false);
                    plot2.Render(true, false, false, false);

                    drawingMutex.End();
                });
            };

            pnlMain.IsEnabled = DeviceInterface != null;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // With DisposeWindows on, the buffers are reset on close instead of on device change,
            // and the window stops following the services.
            if (Settings.DisposeWindows)
            {
                DisposeBuffers();
                // The stored delegates are removed, since a newly written lambda would not match
                // the subscribed ones.
                DataCacheService.DataBuffersChanged -= dataBuffersChanged;
                DeviceInterfaceService.MeasurementDataUpdated -= measurementDataUpdated;
            }
        }

        /// <summary>
        /// Resets all graphs and buffers
        /// </summary>
        void DisposeBuffers()
        {
            // With no hit buffers nothing is reset, including the pulse-width buffers.
            if (ViewModel.HitsDataCacheBuffers.Count > 0)
            {
                ViewModel.StopAll();

                foreach (var hitCache in ViewModel.HitsDataCacheBuffers)
                    DisposeBuffer(hitCache);

                foreach (var pwCache in ViewModel.PulseWidthDataCacheBuffers)
                    DisposeBuffer(pwCache);

                // Clear all graph data
                ForAllSignals(s =>
                {
                    // Each signal is removed from both plots, so the id-to-plot mapping is not
                    // needed here.
                    plot1.plt.Remove(s);
                    plot2.plt.Remove(s);
                });
                plot1.plt.Clear();
                plot2.plt.Clear();

                // ClearHistory then zeroes every buffer's End and re-fits the emptied plots.
                ClearHistory();
            }
        }

        /// <summary>
        /// Calls action for every channel
        /// </summary>
        /// <param name="action">Action for every channel</param>
        void ForAllSignals(Action<ScottPlot.PlottableSignal> action)
        {
            // Adapts the one-argument action so both overloads share the id loop.
            ForAllSignals((s, i) => action(s));
        }

        /// <summary>
        /// Calls action for every channel with signal and corresponding id
        /// </summary>
        /// <param name="action">Action for every channel</param>
        void ForAllSignals(Action<ScottPlot.PlottableSignal, int> action)
        {
            // Visits ids 1 to maxId in order; the signal passed is null for a slot that holds
            // none.
            for (int i = 1; i <= maxId; i++)
                action(GetSignalById(i), i);
        }

        void DisposeBuffer<T>(SeriesBuffer<T> buffer)
        {
        }
        #endregion

        #region GUI
        /// <summary>
        /// Only labels the X axis and draws once; signals are added later by Plot_SelectionChanged.
        /// </summary>
        void InitPlot(ScottPlot.WpfPlot plot)
        {
            if (plot != null)
            {
                plot.plt.XLabel("Samples", secondary900, null, null, 12, true);
                plot.Render(false, false, false, false);
            }
        }

        /// <summary>
        /// Checks if plot is lower or upper one
        /// </summary>
        /// <param name="id">Signal id</param>
        /// <returns>true, if the signal <paramref name="id"/> belongs to the lower plot</returns>
        bool IsPlotLower(int id) => id > 4;
        /// <summary>
        /// Ids 1–4 map to plot1 and 5–8 to plot2; for example, id 6 is the lower plot's second
        /// slot.
        /// </summary>
        ScottPlot.WpfPlot GetPlot(int id) => (IsPlotLower(id)) ? plot2 : plot1;
        /// <summary>
        /// Restarts recording: turns auto-fit on, sets End of every hit and pulse-width buffer to 0
        /// so new samples start from the front, and re-fits both plots.
        /// </summary>
        void ClearHistory()
        {
            chkAutoFit.IsChecked = true;

            foreach (var hitCache in ViewModel.HitsDataCacheBuffers)
            {
                hitCache.End = 0;
            }

            foreach (var pwCache in ViewModel.PulseWidthDataCacheBuffers)
            {
                pwCache.End = 0;
            }

            // Existing signals get fixed render indices here; UpdateSignal overwrites
            // maxRenderIndex on the next measurement update.
            ForAllSignals(signal => { if (signal != null) { signal.maxRenderIndex = 5; signal.minRenderIndex = 6; } });

            plot1.plt.AxisAuto(0.05, 0.1, false, false, true);
            plot1.Render(false, false, false, false);

            plot2.plt.AxisAuto(0.05, 0.1, false, false, true);
            plot2.Render(false, false, false, false);
        }
        #endregion

        #region Events

        /// <summary>
        /// Clears all graphs
        /// </summary>
        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            ClearHistory();
        }

        /// <summary>
        /// Sets the X and Y axis to display all the plots
        /// </summary>
        private void ZoomFitAll_Click(object sender, RoutedEventArgs e)
        {
            plot1.plt.AxisAuto(0.05, 0.5, false, false, true);
            plot1.Render(true, false, false, false);
            plot2.plt.AxisAuto(0.05, 0.5, false, false, true);
            plot2.Render(true, false, false, false);
        }

        /// <summary>
        /// Returns the End of the first buffer whose End is above 0, else 0; with Ends 0, 37 and 12
        /// the result is 37.
        /// </summary>
        int GetEnd(ICollection<SeriesBuffer<double>> bufs)
        {
            foreach (var buf in bufs)
            {
                if (buf.End > 0)
                    return buf.End;
            }

            return 0;
        }

        /// <summary>
        /// Picks the upper or lower plot's buffer list by id, so a new selection lines up with
        /// buffers already filling on that plot.
        /// </summary>
        int GetEnd(int id) => (IsPlotLower(id)) ? GetEnd(ViewModel.PlotBuffers2) : GetEnd(ViewModel.PlotBuffers1);

        /// <summary>
        /// Sets the X axis to display all the plots
        /// </summary>
        private void ZoomFitX_Click(object sender, RoutedEventArgs e)
        {
            plot1.plt.AxisAutoX(0.05, false);
            plot2.plt.AxisAutoX(0.05, false);

            // With sync on, the two direct handler calls first copy plot1's X range to plot2 and
            // then copy it back, so both end up on plot1's fitted range and each is rendered
            // inside the handler.
            if (chkSyncX.IsChecked == true)
            {
                plot1_AxisChanged(null, null);
                plot2_AxisChanged(null, null);
            }
            else
            {
                plot1.Render(true, false, false, false);
                plot2.Render(true, false, false, false);
            }
        }

        /// <summary>
        /// Sets the Y axis to display all the plots
        /// </summary>
        private void ZoomFitY_Click(object sender, RoutedEventArgs e)
        {
            plot1.plt.AxisAutoY(0.5, false);
            plot1.Render(true, false, false, false);
            plot2.plt.AxisAutoY(0.5, false);
            plot2.Render(true, false, false, false);
        }

        /// <summary>
        /// Checks selection event of combo boxes
        /// </summary>
        private void Plot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;

            // The combo box Tag holds its slot id as a string; boxes without a numeric tag are
            // ignored.
            if (comboBox != null && int.TryParse(comboBox.Tag as string, out var id))
            {
                // The old buffer's signal comes out of its plot before the slot is overwritten
                // below.
                if (e.RemovedItems.Count == 1 && e.RemovedItems[0] is SeriesBuffer<double>)
                {
                    GetPlot(id).plt.Remove(GetSignalById(id));
                }

                if (e.AddedItems.Count == 1)
                {
                    var buf = (e.AddedItems[0] as SeriesBuffer<double>);
                    if (buf != null)
                    {
                        // The new buffer takes the End of the first non-empty buffer on the same
                        // plot, or 0, so its drawn range starts in step with the others.
                        buf.End = GetEnd(id);

                        var plot = GetPlot(id);

                        // A sample rate of 1 puts each point at its sample index on the X axis,
                        // matching the "Samples" label.
                        var signal = plot.plt.PlotSignal(buf.Data, 1, 0, 0, GetColorById(id), 1, 5);
                        signal.maxRenderIndex = 0;
                        // buf.End is at least 0 here, so this is End + 1; for example, 38 for End
                        // 37.
                        signal.minRenderIndex = Math.Max(buf.End + 1, 0);
                        // Stored in the view-model slot so that GetSignalById, UpdateSignal and
                        // DisposeBuffers find it by id.
                        SetSignalById(id, signal);

                        plot.plt.AxisAutoY(0.5);
                        plot.Render(true, false, false, false);
                    }
                }
            }
        }

        /// <summary>
        /// Checks check event of check boxes
        /// </summary>
        private void Plot_CheckedChanged(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as CheckBox;

            // The check box Tag carries the signal it toggles.
            if (checkBox != null && checkBox.Tag is ScottPlot.PlottableSignal signal)
            {
                signal.visible = checkBox.IsChecked == true;

                // The owning plot is not looked up, so both plots are redrawn.
                plot1.Render(true, false, false, false);
                plot2.Render(true, false, false, false);
            }
        }

        private void DelSignalPlot_Clicked(object sender, RoutedEventArgs e)
        {
            IconButton btn = sender as IconButton;

            // The button Tag is the slot id; clearing the matching combo box raises
            // SelectionChanged, which removes the signal.
            if (btn != null && btn.Tag is string tag && int.TryParse(tag, out var id))
                cbos[id - 1].SelectedItem = null;
        }
        #endregion

        #region Plot X syncing

        private void chkSyncX_CheckedChanged(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;

            if (checkBox != null)
            {
                // Sync and auto-fit exclude each other: checking one unchecks the other, as
                // chkAutoFit_CheckedChanged does in turn.
                if (checkBox.IsChecked == true)
                    // Activating plot x-axis synchronization
                    chkAutoFit.IsChecked = false;

                // Synchronize both plots right away
                plot1_AxisChanged(null, null);
                // Run after the call above, this leaves both plots on plot1's X range.
                plot2_AxisChanged(null, null);
            }
        }

        private void chkAutoFit_CheckedChanged(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;

            if (checkBox != null)
            {
                if (checkBox.IsChecked == true)
                {
                    // Activating plot auto-fit
                    chkSyncX.IsChecked = false;
                }

                plot1.Render(true, false, false, false);
                plot2.Render(true, false, false, false);
            }
        }

        /// <summary>
        /// Copies only plot1's X range to plot2; the Y axes stay independent.
        /// </summary>
        private void plot1_AxisChanged(object sender, EventArgs e)
        {
            if (chkSyncX.IsChecked == true && enableAxisChangePlot1 && plot1 != null && plot2 != null)
            {
                enableAxisChangePlot2 = false;
                plot2.plt.MatchAxis(plot1.plt, true, false);
                plot2.Render(true, false, false, false);
                enableAxisChangePlot2 = true;
            }
        }

        private void plot2_AxisChanged(object sender, EventArgs e)
        {
            if (chkSyncX.IsChecked == true && enableAxisChangePlot2 && plot1 != null && plot2 != null)
            {
                enableAxisChangePlot1 = false;
                plot1.plt.MatchAxis(plot2.plt, true, false);
                plot1.Render(true, false, false, false);
                enableAxisChangePlot1 = true;
            }
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Slots are view-model properties, so any id outside 1–8 gives null.
        /// </summary>
        ScottPlot.PlottableSignal GetSignalById(int id)
        {
            switch (id)
            {
                case 1:
                    return ViewModel.SignalPlot1_1;
                case 2:
                    return ViewModel.SignalPlot1_2;
                case 3:
                    return ViewModel.SignalPlot1_3;
                case 4:
                    return ViewModel.SignalPlot1_4;
                case 5:
                    return ViewModel.SignalPlot2_1;
                case 6:
                    return ViewModel.SignalPlot2_2;
                case 7:
                    return ViewModel.SignalPlot2_3;
                case 8:
                    return ViewModel.SignalPlot2_4;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Ids outside 1–8 are ignored.
        /// </summary>
        void SetSignalById(int id, ScottPlot.PlottableSignal signal)
        {
            switch (id)
            {
                case 1:
                    ViewModel.SignalPlot1_1 = signal; break;
                case 2:
                    ViewModel.SignalPlot1_2 = signal; break;
                case 3:
                    ViewModel.SignalPlot1_3 = signal; break;
                case 4:
                    ViewModel.SignalPlot1_4 = signal; break;
                case 5:
                    ViewModel.SignalPlot2_1 = signal; break;
                case 6:
                    ViewModel.SignalPlot2_2 = signal; break;
                case 7:
                    ViewModel.SignalPlot2_3 = signal; break;
                case 8:
                    ViewModel.SignalPlot2_4 = signal; break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The n-th slot of each plot shares a colour: 1 and 5 are yellow, 2 and 6 red, 3 and 7
        /// green, and any other id blue.
        /// </summary>
        Color GetColorById(int id)
        {
            switch (id)
            {
                case 1:
                case 5:
                    return yellow;
                case 2:
                case 6:
                    return red;
                case 3:
                case 7:
                    return green;
                default:
                    return blue;
            }
        }

        /// <summary>
        /// Called for every combo box on each measurement update; slots without a selected buffer
        /// are skipped.
        /// </summary>
        void UpdateSignal(ComboBox c)
        {
            if (c.SelectedItem is SeriesBuffer<double> buf && int.TryParse(c.Tag as string, out var id))
            {
                // Draws up to the last written index: End 10 gives 9, while End 1 and End 0 stay
                // as they are.
                var end = (buf.End > 1) ? buf.End - 1 : buf.End;
                var signal = GetSignalById(id);
                signal.maxRenderIndex = end;
                var plot = GetPlot(id);

                // Auto-fit rescales the axes on every update; otherwise live mode keeps the
                // current X width and slides it along.
                if (chkAutoFit.IsChecked == true)
                {
                    plot.plt.AxisAuto(0.05, 0.5, false, false, true);
                }
                else if (chkLive.IsChecked == true)
                {
                    // Update axis
                    var axis = plot.plt.Axis();
                    // Shifts the X range so its right edge lands on End: a range of 100–200 with
                    // End 250 gives dX 50 and a range of 150–250.
                    var dX = buf.End - axis[1];
                    plot.plt.Axis(axis[0] + dX, axis[1] + dX);
                }
            }
        }
        #endregion
    }
}
