using SQLite;
using DRARITIA.Entity;

namespace DRARITIA
{
	/// <summary>
	/// Settings shared by the screens: the local database, the form lock, whether local changes
	/// were saved, the white of the catalogue forms and the receivables level shown.
	/// </summary>
	public static class GlobalSettings
	{
		public static SQLiteConnection DBConnection { get { return DataSync.dbhelper.database; } }
		public static bool FormLocked;
		public static bool HasSentData;
		public static string CatalogoHexaWhite = "#FFFFFF";
		public static CarteraFilter Cartera = CarteraFilter.Mercado;
	}
}
