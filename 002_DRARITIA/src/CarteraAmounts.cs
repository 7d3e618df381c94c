using System;

namespace DRARITIA
{
	/// <summary>
	/// The aging amounts and sales totals of the receivables rows.
	/// </summary>
	public partial class WSCarteraSnapshot
	{
		decimal corriente, hasta30, de31Hasta60, de61Hasta90, de91Hasta120, mas120, cartera, vtasContado, vtasCredito;
	}

	public partial class DBCarteraSnapshot
	{
		decimal corriente, hasta30, de31Hasta60, de61Hasta90, de91Hasta120, mas120, cartera, vtasContado, vtasCredito;

		/// <summary>
		/// The local refresh time under the name the 14-day cleanup uses.
		/// </summary>
		public DateTime UltimaActualizacion { get { return lastUpdatedOnLocal; } set { lastUpdatedOnLocal = value; } }
	}

	public partial class CarteraChartItem
	{
		decimal corriente, corrientePer, hasta30, hasta30Per, de31Hasta60, de31Hasta60Per, de61Hasta90, de61Hasta90Per;
		decimal de91Hasta120, de91Hasta120Per, mas120, mas120Per, cartera, vtasContado, vtasCredito;
	}
}
