using System;
using Newtonsoft.Json;
using SQLite;

namespace DRARITIA
{
	/// <summary>
	/// Projects get their own local type, in the table the screens query.
	/// </summary>
	[Table("TBLProyecto")]
	public class DBProyecto : WSBasicCatalog
	{
		[Ignore] public string ProyectoDesc { get { return Description; } set { Description = value; } }
		public int ProyectoTipoId { get; set; }
		public DateTime? CreatedOnOffline { get; set; }
	}
}
