/*
 * Each Save method pairs a service list type with its DBHelper add call and returns that list's
 * Count, which is taken from the input rather than read back from the database.
 */
using System.Collections.Generic;

namespace DRARITIA
{
	/// <summary>
	/// Stores the service's lists in the local database through DataSync.dbhelper; each returns the
	/// number of rows given.
	/// </summary>
	public static class ModelParser
	{
		/// <summary>
		/// Count is read only after the add returns, so if the add throws, the exception propagates
		/// and no count is returned.
		/// </summary>
		public static int SaveClientes (List<WSCliente> data) { DataSync.dbhelper.AddCliente (data); return data.Count; }
		public static int SaveMercados (List<WSMercado> data) { DataSync.dbhelper.AddMercado (data); return data.Count; }
		public static int SaveRegiones (List<WSRegion> data) { DataSync.dbhelper.AddRegion (data); return data.Count; }
		public static int SaveVentasAnualesMercado (List<WSVentasAnualesMercado> data) { DataSync.dbhelper.AddVentasAnualesMercado (data); return data.Count; }
		public static int SaveVentasAnualesRegion (List<WSVentasAnualesRegion> data) { DataSync.dbhelper.AddVentasAnualesRegion (data); return data.Count; }
		public static int SaveVentasAnualesVendedor (List<WSVentasAnualesVendedor> data) { DataSync.dbhelper.AddVentasAnualesVendedor (data); return data.Count; }
	}
}
