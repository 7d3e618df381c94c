namespace DRARITIA.Entity
{
	/// <summary>
	/// The level the receivables screen shows: markets, the regions of a market, or the detail.
	/// Name is the title of the menu button.
	/// </summary>
	public class CarteraFilter
	{
		public static readonly CarteraFilter Mercado = new CarteraFilter("MERCADOS");
		public static readonly CarteraFilter Region = new CarteraFilter("REGIONES");
		public static readonly CarteraFilter Detalle = new CarteraFilter("DETALLE");

		public string Name { get; private set; }

		CarteraFilter(string name)
		{
			Name = name;
		}
	}
}
