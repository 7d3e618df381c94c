using System.Collections.Generic;
using System.Linq;
using UIKit;
using TelerikUI;

namespace DRARITIA
{
    /// <summary>
    /// A panel of charts laid out on a grid of relative row and column sizes. Charts keeps the
    /// order of Add; a chart added twice (the side chart reuses the others) is shown once.
    /// </summary>
    public class Graph : UIView
    {
        public List<GraphChart> Charts = new List<GraphChart>();

        public float[] RowSizes { get; private set; }

        public float[] ColSizes { get; private set; }

        public UIEdgeInsets EdgeInsets { get; set; }

        GraphColorScheme frameColorScheme;

        public GraphColorScheme FrameColorScheme
        {
            get { return frameColorScheme; }
            set
            {
                frameColorScheme = value;
                BackgroundColor = value.FrameColor;
            }
        }

        public void Add(GraphChart chart)
        {
            Charts.Add(chart);
            foreach (var view in chart.Views)
            {
                if (!Subviews.Contains(view))
                {
                    AddSubview(view);
                }
            }
        }

        public void SetRowSizes(float[] sizes)
        {
            RowSizes = sizes;
        }

        public void SetColSizes(float[] sizes)
        {
            ColSizes = sizes;
        }
    }

    public class GraphColorScheme
    {
        public static readonly GraphColorScheme DEFAULT = new GraphColorScheme { FrameColor = UIColor.Clear };

        public UIColor FrameColor { get; set; }
    }

    /// <summary>
    /// One cell of a Graph; Chart is the chart that gets the data.
    /// </summary>
    public class GraphChart
    {
        public TKChart Chart { get; protected set; }

        public virtual TKChart[] Views { get { return new[] { Chart }; } }

        public GraphChart(TKChart chart)
        {
            Chart = chart;
        }
    }

    public class MercadoChart : GraphChart
    {
        public MercadoChart(TKChart chart) : base(chart) { }
    }

    public class RegionChart : GraphChart
    {
        public RegionChart(TKChart chart) : base(chart) { }
    }

    public class VendedorChart : GraphChart
    {
        public VendedorChart(TKChart chart) : base(chart) { }
    }

    public class ClienteChart : GraphChart
    {
        public ClienteChart(TKChart chart) : base(chart) { }
    }

    /// <summary>
    /// A large center chart with charts west, east and south of it; Chart is the center one.
    /// </summary>
    public class SideChart : GraphChart
    {
        public TKChart centerChart { get { return Chart; } set { Chart = value; } }
        public TKChart westChart;
        public TKChart eastChart;
        public TKChart southChart;

        public SideChart() : base(null) { }

        public override TKChart[] Views { get { return new[] { centerChart, westChart, eastChart, southChart }; } }
    }
}
