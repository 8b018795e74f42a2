// Stand-in for ScottPlot 4's WPF control (a renderer is not rebuilt): holds a Plot and tells when a
// render finds its axis limits changed. It draws nothing.
using System;
using System.Linq;
using System.Windows.Controls;

namespace ScottPlot
{
    public class WpfPlot : UserControl
    {
        private double[] renderedAxis = new double[4];

        public Plot plt { get; } = new Plot();

        public event EventHandler AxisChanged;

        public void Render(bool skipIfCurrentlyRendering = false, bool lowQuality = false, bool recalculateLayout = false,
            bool processEvents = false)
        {
            double[] axis = plt.Axis();
            if (!axis.SequenceEqual(renderedAxis))
            {
                renderedAxis = axis;
                AxisChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
