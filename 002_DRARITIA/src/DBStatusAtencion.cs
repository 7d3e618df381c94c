/*
 * Catalog rows in TBLStatusAtencion that add a ReadOnly flag; Descr reads and writes the same text
 * as Description.
 */
using Newtonsoft.Json;
using SQLite;

namespace DRARITIA
{
	[Table("TBLStatusAtencion")]
	public class DBStatusAtencion : WSBasicCatalog
	{
		public string Descr { get { return Description; } set { Description = value; } }

		bool readOnly;

		public bool ReadOnly {
			get { return this.readOnly; }
			set {
				this.readOnly = value;
			}
		}
	}
}
