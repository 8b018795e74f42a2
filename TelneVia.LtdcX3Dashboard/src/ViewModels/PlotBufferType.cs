using System.Collections.Generic;

using TelviTia.Data;

namespace TelneVia.LtdcX3Dashboard.ViewModels
{
    /// <summary>
    /// Pairs a name with a collection of double-valued series buffers.
    /// </summary>
    public class PlotBufferType
    {
        public string Name { get; set; }
        public ICollection<SeriesBuffer<double>> Buffers { get; set; }
    }
}
