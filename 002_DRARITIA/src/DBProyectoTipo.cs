/*
 * Adds nothing to WSBasicCatalog; its columns and key are inherited.
 */
using Newtonsoft.Json;
using SQLite;

namespace DRARITIA
{
	public class DBProyectoTipo : WSBasicCatalog
	{
	}
}
