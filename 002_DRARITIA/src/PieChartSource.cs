using TelerikUI;

namespace DRARITIA
{
    /// <summary>
    /// Pie slices from parallel value and name arrays; with null values each name is a slice of
    /// 0 (the empty chart shows "-").
    /// </summary>
    public class PieChartSource : TKChartDataSource
    {
        int[] values;
        string[] names;

        public PieChartSource(int[] values, params string[] names)
        {
            this.values = values;
            this.names = names;
        }

        public override nuint NumberOfDataPoints(TKChart chart, nuint seriesIndex)
        {
            return (nuint)names.Length;
        }

        public override TKChartDataPoint DataPoint(TKChart chart, nuint seriesIndex, nuint dataIndex)
        {
            return new TKChartDataPoint(values == null ? 0 : values[dataIndex], names[dataIndex]);
        }
    }
}
