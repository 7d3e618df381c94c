using System;
using System.Collections.Generic;
using System.Linq;
using UIKit;
using DRARITIA.Entity;

namespace DRARITIA.Business
{
	/// <summary>
	/// Receivables read from the stored snapshots and summed by level: one row per market, per
	/// region, or per client (Detalle).
	/// </summary>
	public static class Reports
	{
		public static List<CarteraFilterRegion> GetMercado(User user, CarteraFilter filter)
		{
			return Sum(GlobalSettings.DBConnection.Table<DBCarteraSnapshot>().ToList(), filter);
		}

		/// <summary>
		/// The rows of the given level within one market (every market when mercadoId is 0).
		/// </summary>
		public static List<CarteraFilterRegion> GetRegiones(User user, CarteraFilter filter, int mercadoId = 0)
		{
			return Sum(GlobalSettings.DBConnection.Table<DBCarteraSnapshot>().ToList().Where(s => mercadoId == 0 || s.MercadoId == mercadoId), filter);
		}

		/// <summary>
		/// The figures of one row as label and value lines; overdue amounts show red.
		/// </summary>
		public static List<CarteraDetailItem> GetReportCarteraWithSKUs(User user, CarteraFilterRegion item, CarteraFilter filter)
		{
			return new List<CarteraDetailItem> {
				Detail("Corriente", item.Corriente, Utilities.brightGreenColor),
				Detail("1 a 30 días", item.Hasta30, null),
				Detail("31 a 60 días", item.De31Hasta60, null),
				Detail("61 a 90 días", item.De61Hasta90, null),
				Detail("91 a 120 días", item.De91Hasta120, null),
				Detail("Más de 120 días", item.Mas120, null),
				Detail("Cartera total", item.Cartera, UIColor.White),
				Detail("Ventas de contado", item.VtasContado, UIColor.White),
				Detail("Ventas de crédito", item.VtasCredito, UIColor.White)
			};
		}

		static CarteraDetailItem Detail(string description, decimal value, UIColor color)
		{
			return new CarteraDetailItem {
				ItemDescription = description,
				ItemValue = value.ToString("C0"),
				ItemValueColor = color ?? (value > 0 ? UIColor.Red : UIColor.White)
			};
		}

		static List<CarteraFilterRegion> Sum(IEnumerable<DBCarteraSnapshot> snapshots, CarteraFilter filter)
		{
			Func<DBCarteraSnapshot, int> id = s => s.MercadoId;
			Func<DBCarteraSnapshot, string> name = s => s.MercadoName;
			if (filter == CarteraFilter.Region)
			{
				id = s => s.RegionId;
				name = s => s.RegionName;
			}
			else if (filter == CarteraFilter.Detalle)
			{
				id = s => s.ClienteId;
				name = s => s.ClienteName;
			}
			return snapshots.GroupBy(id).Select(g => new CarteraFilterRegion {
				CategoryId = g.Key,
				Name = name(g.First()),
				Corriente = g.Sum(s => s.Corriente),
				Hasta30 = g.Sum(s => s.Hasta30),
				De31Hasta60 = g.Sum(s => s.De31Hasta60),
				De61Hasta90 = g.Sum(s => s.De61Hasta90),
				De91Hasta120 = g.Sum(s => s.De91Hasta120),
				Mas120 = g.Sum(s => s.Mas120),
				Cartera = g.Sum(s => s.Cartera),
				VtasContado = g.Sum(s => s.VtasContado),
				VtasCredito = g.Sum(s => s.VtasCredito)
			}).ToList();
		}
	}
}
