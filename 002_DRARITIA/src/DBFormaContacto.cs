using Newtonsoft.Json;
using SQLite;

namespace DRARITIA
{
	/// <summary>
	/// Contact forms get their own local type; FormaContactoId is the id under the screens' name.
	/// </summary>
	public class DBFormaContacto : WSBasicCatalog
	{
		public int FormaContactoId { get { return Id; } set { Id = value; } }
	}
}
