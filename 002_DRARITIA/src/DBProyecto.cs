using Newtonsoft.Json;
using SQLite;

namespace DRARITIA
{
	/// <summary>
	/// Adds nothing; projects get their own local type.
	/// </summary>
	public class DBProyecto : WSBasicCatalog
	{
	}
}
