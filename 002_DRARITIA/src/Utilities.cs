using System;
using System.Globalization;
using System.Linq;
using UIKit;

namespace DRARITIA
{
	/// <summary>
	/// Month and year choices of the sales filters, the stored market names, the app colours and
	/// the signed-in user.
	/// </summary>
	public static class Utilities
	{
		public static string[] monthNames = { "Enero", "Febrero", "Marzo", "Abril", "Mayo", "Junio", "Julio", "Agosto", "Septiembre", "Octubre", "Noviembre", "Diciembre" };

		public static string[] monthNamesShort = { "Ene", "Feb", "Mar", "Abr", "May", "Jun", "Jul", "Ago", "Sep", "Oct", "Nov", "Dic" };

		public static int Year { get { return DateTime.Today.Year; } }

		/// <summary>
		/// Sales are kept for the current and the previous year.
		/// </summary>
		public static string[] ventaYears { get { return new[] { Year.ToString(), (Year - 1).ToString() }; } }

		public static string[] mercadoNames { get { return GlobalSettings.DBConnection.Table<DBMercado>().ToList().Select(m => m.MercadoDesc).ToArray(); } }

		public static UIColor accentColor = UIColor.FromRGB(0, 176, 240);

		public static UIColor brightGreenColor = UIColor.FromRGB(102, 255, 0);

		public static User UserCurrent { get; set; }

		/// <summary>
		/// Month number 1 to 12 from a full, short or upper-case name (its first three letters),
		/// in Spanish or in the current culture; 0 when none matches.
		/// </summary>
		public static int GetMonthByName(string name)
		{
			var index = Array.FindIndex(monthNamesShort, m => string.Compare(m, 0, name, 0, 3, true) == 0);
			if (index < 0)
			{
				index = Array.FindIndex(CultureInfo.CurrentCulture.DateTimeFormat.AbbreviatedMonthNames, m => m.Length > 0 && string.Compare(m, 0, name, 0, 3, true) == 0);
			}
			return index + 1;
		}
	}
}
