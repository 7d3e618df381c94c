// Stand-in for the chart classes of the third-party UI library the app imports as namespace
// TelerikUI, written from the app's calls
// (VentasViewController.SetupChart, PieChartDelegate, ChartHelper palettes, PieChartSource).
// A chart keeps its series, legend, delegate and data source; on the console screen it prints
// its points (name: value), which are also its legend items.
using System.Collections.Generic;
using Foundation;
using UIKit;

namespace TelerikUI
{
	public class TKChart : UIView
	{
		readonly List<TKChartSeries> series = new List<TKChartSeries>();

		public TKChartLegend Legend { get; set; }
		public TKChartDelegate Delegate { get; set; }
		public TKChartDataSource DataSource { get; set; }
		
		public void AddSeries(TKChartSeries s) => series.Add(s);

		public override void DescribeTo(List<string> lines)
		{
			if (DataSource == null)
				return;
			lines.Add("[chart]");
			int count = series.Count > 0 ? series.Count : 1;
			for (int s = 0; s < count; s++) {
				var ser = s < series.Count ? series[s] : null;
				nuint n = DataSource.NumberOfDataPoints(this, (nuint)s);
				for (nuint i = 0; i < n; i++) {
					var point = DataSource.DataPoint(this, (nuint)s, i);
					if (point == null)
						continue;
					// The delegate gets a fresh legend item whose changes are dropped, whereas
					// Telerik's chart passes the item it then shows in its legend.
					Delegate?.UpdateLegendItem(this, new TKChartLegendItem(), ser, i);
					lines.Add("  " + point.Name + ": " + point.Value);
				}
			}
		}
	}

	/// <summary>Feeds a chart; subclasses give the points of each series.</summary>
	public class TKChartDataSource : NSObject
	{
		public virtual nuint NumberOfDataPoints(TKChart chart, nuint seriesIndex) => 0;
		public virtual TKChartDataPoint DataPoint(TKChart chart, nuint seriesIndex, nuint dataIndex) => null;
	}

	public class TKChartDataPoint : NSObject
	{
		public TKChartDataPoint(object value, string name)
		{
			Value = value;
			Name = name;
		}
		public object Value { get; set; }
		public string Name { get; set; }
	}

	public class TKChartDelegate : NSObject
	{
		public virtual void UpdateLegendItem(TKChart chart, TKChartLegendItem item, TKChartSeries series, nuint index)
		{
		}
	}

	public class TKChartSeries : NSObject
	{
	}

	public class TKChartPieSeries : TKChartSeries
	{
		public TKChartSeriesLabelStyle LabelStyle { get; } = new TKChartSeriesLabelStyle();
	}

	public enum TKChartSeriesLabelsPosition { None, Inner, Outer }

	public class TKChartSeriesLabelStyle
	{
		public TKChartSeriesLabelsPosition LabelsPosition { get; set; }
		public UIColor TextColor { get; set; }
		public UIFont TextFont { get; set; }
		public TKChartLabelConnectorStyle ConnectorStyle { get; } = new TKChartLabelConnectorStyle();
	}

	public class TKChartLabelConnectorStyle
	{
		public bool ShowLine { get; set; } = true;
	}

	public enum TKChartLegendHorizontalAlignment { Left, Center, Right }
	public enum TKChartLegendAnimationMode { None, Expand }

	public class TKChartLegend
	{
		public TKChartLegendHorizontalAlignment HorizontalAlignment { get; set; }
		public nfloat ItemSpacing { get; set; }
		public int Columns { get; set; }
		public TKChartLegendAnimationMode AnimationMode { get; set; }
	}

	public class TKChartLegendItem
	{
		public TKFill Fill { get; set; }
	}

	public class TKChartPalette
	{
		/// <summary>
		/// This stub only collects palette items and nothing reads them, whereas in Telerik's chart
		/// a palette set on a series style colors that series' points.
		/// </summary>
		internal List<TKChartPaletteItem> Items { get; } = new List<TKChartPaletteItem>();
		public void AddPaletteItem(TKChartPaletteItem item) => Items.Add(item);
	}

	public class TKChartPaletteItem
	{
		public TKFill Fill { get; set; }
		public TKStroke Stroke { get; set; }
	}

	public class TKFill
	{
		public static implicit operator TKFill(UIColor color) => new TKSolidFill(color);
	}

	public class TKSolidFill : TKFill
	{
		public TKSolidFill(UIColor color) { Color = color; }
		public UIColor Color { get; }
	}

	public class TKStroke
	{
		public TKStroke(UIColor color) { Color = color; }
		public UIColor Color { get; }
	}
}
