using System.Collections.Generic;
using SQLite;

namespace DRARITIA
{
	/// <summary>
	/// The session: the signed-in user ("loggedUser") and his id ("sessionVendedorId"), the bearer
	/// token and the local database, each one value under the names the service layer reads.
	/// </summary>
	public static class App
	{
		public static Dictionary<string, object> InMemorySettings = new Dictionary<string, object> ();

		public static string MyToken { get { return Utils.TOKEN; } set { Utils.TOKEN = value; } }

		public static SQLiteConnection DatabaseConnection { get { return DataSync.dbhelper.database; } }
	}
}
