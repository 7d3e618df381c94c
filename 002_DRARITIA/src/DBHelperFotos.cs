using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace DRARITIA
{
	/// <summary>
	/// The client photos kept on the device.
	/// </summary>
	public partial class DBHelper
	{
		static SQLiteConnection Fotos()
		{
			App.DatabaseConnection.CreateTable<LaborVentaFotoInfo>();
			return App.DatabaseConnection;
		}

		public static List<LaborVentaFotoInfo> ListaFotos(int clienteId)
		{
			return Fotos().Table<LaborVentaFotoInfo>().Where(f => f.ClienteId == clienteId).ToList();
		}

		/// <summary>
		/// Removes the local copies of the photos whose service ids are in either list.
		/// </summary>
		public static void EliminaFotos(List<int> soloServicio, List<int> enAmbos)
		{
			foreach (var id in soloServicio.Concat(enAmbos)) {
				Fotos().Execute("DELETE FROM LaborVentaFotoInfo WHERE SelvinixId = ?", id);
			}
		}
	}
}
