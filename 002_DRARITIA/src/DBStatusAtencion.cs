using Newtonsoft.Json;
using SQLite;

namespace DRARITIA
{
	public class DBStatusAtencion : WSBasicCatalog
	{
		/// <summary>
		/// The only catalog here with a field beyond the shared base set.
		/// </summary>
		bool readOnly;

		public bool ReadOnly {
			set {
				this.readOnly = value;
			}
		}
	}
}
