/*
 * Holds one category's figures for a chart. It has a text label and id, the amounts Corriente
 * through Mas120, each paired with a matching Per property, then Cartera, VtasContado and
 * VtasCredito, which have no pair, and two timestamps. Every property reads and writes its field
 * directly, so the object does no arithmetic of its own.
 */
using System;
using Newtonsoft.Json;

namespace DRARITIA
{
	public partial class CarteraChartItem
	{
		/// <summary>
		/// Null until a caller sets Category.
		/// </summary>
		string category;
		int categoryId;
		DateTime lastUpdatedOnServer;
		DateTime lastUpdatedOnLocal;

		public string Category{
			get { return category; }
			set {
				category = value;
			}
		}

		public int CategoryId{
			get { return categoryId; }
			set {
				categoryId = value;
			}
		}

		/// <summary>
		/// Nothing here derives CorrientePer or the other Per values from their amounts or checks
		/// that they add up; whoever fills the item sets both halves of each pair.
		/// </summary>
		public decimal Corriente{
			get { return corriente; }
			set {
				corriente = value;
			}
		}

		public decimal CorrientePer{
			get { return corrientePer; }
			set {
				corrientePer = value;
			}
		}

		public decimal Hasta30{
			get { return hasta30; }
			set {
				hasta30 = value;
			}
		}

		public decimal Hasta30Per{
			get { return hasta30Per; }
			set {
				hasta30Per = value;
			}
		}

		public decimal De31Hasta60{
			get { return de31Hasta60; }
			set {
				de31Hasta60 = value;
			}
		}

		public decimal De31Hasta60Per{
			get { return de31Hasta60Per; }
			set {
				de31Hasta60Per = value;
			}
		}

		public decimal De61Hasta90{
			get { return de61Hasta90; }
			set {
				de61Hasta90 = value;
			}
		}

		public decimal De61Hasta90Per{
			get { return de61Hasta90Per; }
			set {
				de61Hasta90Per = value;
			}
		}

		public decimal De91Hasta120{
			get { return de91Hasta120; }
			set {
				de91Hasta120 = value;
			}
		}

		public decimal De91Hasta120Per{
			get { return de91Hasta120Per; }
			set {
				de91Hasta120Per = value;
			}
		}

		public decimal Mas120{
			get { return mas120; }
			set {
				mas120 = value;
			}
		}

		public decimal Mas120Per{
			get { return mas120Per; }
			set {
				mas120Per = value;
			}
		}

		public decimal Cartera{
			get { return cartera; }
			set {
				cartera = value;
			}
		}

		public decimal VtasContado{
			get { return vtasContado; }
			set {
				vtasContado = value;
			}
		}

		public decimal VtasCredito{
			get { return vtasCredito; }
			set {
				vtasCredito = value;
			}
		}

		/// <summary>
		/// Both timestamps read as DateTime.MinValue until assigned, since DateTime fields start at
		/// their default.
		/// </summary>
		public DateTime LastUpdatedOnServer{
			get { return lastUpdatedOnServer; }
			set {
				lastUpdatedOnServer = value;
			}
		}

		public DateTime LastUpdatedOnLocal{
			get { return lastUpdatedOnLocal; }
			set {
				lastUpdatedOnLocal = value;
			}
		}
		public CarteraChartItem ()
		{
		}
	}
}
