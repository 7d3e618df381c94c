using Newtonsoft.Json;
using SQLite;

namespace DRARITIA
{
	/// <summary>
	/// Adds nothing; prospect types get their own local type.
	/// </summary>
	public class DBTipoProspecto : WSBasicCatalog
	{
	}
}
