using System.Collections.Generic;
using System.Linq;

namespace DRARITIA.Business
{
	/// <summary>
	/// Client search over the stored clients.
	/// </summary>
	public static class Clientes
	{
		/// <summary>
		/// The clients whose name contains the text (any case) or whose id or ERP code is the text.
		/// </summary>
		public static List<DBCliente> GetClientsUniversal(string text)
		{
			text = (text ?? "").Trim();
			return GlobalSettings.DBConnection.Table<DBCliente>().ToList().Where(c =>
				(c.ClienteName ?? "").ToUpperInvariant().Contains(text.ToUpperInvariant()) || c.ClienteId.ToString() == text || c.SelvinixId == text).ToList();
		}
	}
}
