/*
 * A distinct catalog type holding only WSBasicCatalog's inherited columns and key.
 */
using Newtonsoft.Json;
using SQLite;

namespace DRARITIA
{
	public class DBRangoInventario : WSBasicCatalog
	{
	}
}
