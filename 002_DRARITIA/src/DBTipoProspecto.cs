using Newtonsoft.Json;
using SQLite;

namespace DRARITIA
{
	/// <summary>
	/// Prospect types get their own local type; TipoProspectoId is the id under the screens' name.
	/// </summary>
	public class DBTipoProspecto : WSBasicCatalog
	{
		public int TipoProspectoId { get { return Id; } set { Id = value; } }
	}
}
