using Newtonsoft.Json;
using SQLite;

namespace DRARITIA
{
	/// <summary>
	/// Adds nothing; it exists so contact forms get their own local type.
	/// </summary>
	public class DBFormaContacto : WSBasicCatalog
	{
	}
}
