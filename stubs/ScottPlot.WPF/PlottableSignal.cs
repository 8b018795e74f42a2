// Stand-in for ScottPlot 4 (a renderer is not rebuilt): a signal of evenly spaced samples.
using System.Drawing;

namespace ScottPlot
{
    public class PlottableSignal
    {
        public double[] ys;
        public double sampleRate;
        public double xOffset;
        public double yOffset;
        public Color color;
        public double lineWidth;
        public double markerSize;
        public bool visible = true;

        /// <summary>
        /// Only the samples from minRenderIndex to maxRenderIndex are shown; none when the minimum
        /// lies above the maximum.
        /// </summary>
        public int minRenderIndex;
        public int maxRenderIndex;
    }
}
