namespace DRARITIA.Entity
{
	/// <summary>
	/// One receivables row (a market, a region or a client) with its snapshots summed; Name is
	/// the chart item's category.
	/// </summary>
	public class CarteraFilterRegion : CarteraChartItem
	{
		public string Name { get { return Category; } set { Category = value; } }
	}
}
