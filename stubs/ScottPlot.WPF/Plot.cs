// Stand-in for ScottPlot 4 (a renderer is not rebuilt): the plottables and axis limits of a plot.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace ScottPlot
{
    public class Plot
    {
        private readonly List<PlottableSignal> plottables = new List<PlottableSignal>();
        private double x1 = -10, x2 = 10, y1 = -10, y2 = 10;

        public string XLabelText { get; private set; }

        public void XLabel(string label, Color? color = null, string fontName = null, string fontStyle = null,
            float fontSize = 12, bool enable = true)
        {
            // This stub keeps only the label text and ignores color, font and size, which
            // ScottPlot applies when drawing the label.
            XLabelText = enable ? label : null;
        }

        public PlottableSignal PlotSignal(double[] ys, double sampleRate = 1, double xOffset = 0, double yOffset = 0,
            Color? color = null, double lineWidth = 1, double markerSize = 5)
        {
            // A missing color becomes blue here, while ScottPlot takes the next color of its
            // palette.
            var signal = new PlottableSignal
            {
                ys = ys, sampleRate = sampleRate, xOffset = xOffset, yOffset = yOffset,
                color = color ?? Color.Blue, lineWidth = lineWidth, markerSize = markerSize,
                minRenderIndex = 0, maxRenderIndex = ys.Length - 1,
            };
            plottables.Add(signal);
            return signal;
        }

        public void Remove(PlottableSignal signal) => plottables.Remove(signal);

        public void Clear() => plottables.Clear();

        /// <summary>
        /// The limits x1, x2, y1, y2.
        /// </summary>
        public double[] Axis() => new[] { x1, x2, y1, y2 };

        public double[] Axis(double? x1, double? x2, double? y1 = null, double? y2 = null)
        {
            this.x1 = x1 ?? this.x1;
            this.x2 = x2 ?? this.x2;
            this.y1 = y1 ?? this.y1;
            this.y2 = y2 ?? this.y2;
            return Axis();
        }

        public void MatchAxis(Plot other, bool horizontal, bool vertical)
        {
            if (horizontal)
                Axis(other.x1, other.x2);
            if (vertical)
                Axis(null, null, other.y1, other.y2);
        }

        /// <summary>
        /// Fits the limits to the shown samples of the visible signals, widened by the margins
        /// (fractions of the data span). An "expand only" axis keeps what it already shows.
        /// </summary>
        public void AxisAuto(double horizontalMargin = .05, double verticalMargin = .1, bool xExpandOnly = false,
            bool yExpandOnly = false, bool visibleOnly = true)
        {
            AxisAutoX(horizontalMargin, xExpandOnly, visibleOnly);
            AxisAutoY(verticalMargin, yExpandOnly, visibleOnly);
        }

        public void AxisAutoX(double margin = .05, bool expandOnly = false, bool visibleOnly = true)
        {
            var xs = Shown(visibleOnly).SelectMany(s => new[] { s.Signal.minRenderIndex, s.Last }
                .Select(i => s.Signal.xOffset + i / s.Signal.sampleRate)).ToList();
            Fit(xs, margin, expandOnly, ref x1, ref x2);
        }

        public void AxisAutoY(double margin = .1, bool expandOnly = false, bool visibleOnly = true)
        {
            var ys = Shown(visibleOnly).SelectMany(s => Enumerable.Range(s.Signal.minRenderIndex, s.Last - s.Signal.minRenderIndex + 1)
                .Select(i => s.Signal.ys[i] + s.Signal.yOffset)).ToList();
            Fit(ys, margin, expandOnly, ref y1, ref y2);
        }

        private IEnumerable<(PlottableSignal Signal, int Last)> Shown(bool visibleOnly)
        {
            return plottables.Where(s => s.visible || !visibleOnly)
                .Select(s => (Signal: s, Last: Math.Min(s.maxRenderIndex, s.ys.Length - 1)))
                .Where(s => s.Signal.minRenderIndex >= 0 && s.Signal.minRenderIndex <= s.Last);
        }

        private static void Fit(List<double> values, double margin, bool expandOnly, ref double low, ref double high)
        {
            if (values.Count == 0)
                return;

            double min = values.Min(), max = values.Max();
            double pad = Math.Max(max - min, 1) * margin;
            low = expandOnly ? Math.Min(low, min - pad) : min - pad;
            high = expandOnly ? Math.Max(high, max + pad) : max + pad;
        }
    }
}
