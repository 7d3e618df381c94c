using System;
using Newtonsoft.Json;

namespace DRARITIA
{
	public partial class CarteraChartItem
	{
		/// <summary>
		/// One chart entry per category, which may be a market, region, salesperson or client, with
		/// its id kept next to the label.
		/// </summary>
		string category;
		int categoryId;
		DateTime lastUpdatedOnServer;
		DateTime lastUpdatedOnLocal;

		public string Category{
			set {
				category = value;
			}
		}

		public int CategoryId{
			set {
				categoryId = value;
			}
		}

		public decimal Corriente{
			set {
				corriente = value;
			}
		}

		/// <summary>
		/// Each Per value sits beside its bucket amount; nothing in this class keeps the two in
		/// step.
		/// </summary>
		public decimal CorrientePer{
			set {
				corrientePer = value;
			}
		}

		public decimal Hasta30{
			set {
				hasta30 = value;
			}
		}

		public decimal Hasta30Per{
			set {
				hasta30Per = value;
			}
		}

		public decimal De31Hasta60{
			set {
				de31Hasta60 = value;
			}
		}

		public decimal De31Hasta60Per{
			set {
				de31Hasta60Per = value;
			}
		}

		public decimal De61Hasta90{
			set {
				de61Hasta90 = value;
			}
		}

		public decimal De61Hasta90Per{
			set {
				de61Hasta90Per = value;
			}
		}

		public decimal De91Hasta120{
			set {
				de91Hasta120 = value;
			}
		}

		public decimal De91Hasta120Per{
			set {
				de91Hasta120Per = value;
			}
		}

		public decimal Mas120{
			set {
				mas120 = value;
			}
		}

		public decimal Mas120Per{
			set {
				mas120Per = value;
			}
		}

		/// <summary>
		/// Cartera and the two sales totals have no percentage counterpart.
		/// </summary>
		public decimal Cartera{
			set {
				cartera = value;
			}
		}

		public decimal VtasContado{
			set {
				vtasContado = value;
			}
		}

		public decimal VtasCredito{
			set {
				vtasCredito = value;
			}
		}

		public DateTime LastUpdatedOnServer{
			set {
				lastUpdatedOnServer = value;
			}
		}

		public DateTime LastUpdatedOnLocal{
			set {
				lastUpdatedOnLocal = value;
			}
		}
		/// <summary>
		/// Parameterless constructor so instances can be built before the setters are called.
		/// </summary>
		public CarteraChartItem ()
		{
		}
	}
}
