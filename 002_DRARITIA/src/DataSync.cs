/*
 * Brings the local SQLite store in line with the web service after sign-in, through the shared
 * static dbhelper. Unsynced cases and sales labours go up first and, when accepted, get their
 * server ids. Then the store is cleaned and reloaded. Each syncWS method makes its own WSApiCall,
 * awaits one list and hands it to dbhelper or ModelParser. The calls run one after another, and
 * their order matters: markets and regions must be stored before the annual-sales loops, which
 * read them back from the local tables.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Net.Http;
using System.Collections.Generic;
using Newtonsoft.Json;
using Xamarin;

namespace DRARITIA {
public class DataSync {
		/// <summary>
		/// The sync after sign-in: the rows changed here go up first, the store is cleaned, then
		/// everything the signed-in user sees comes down (annual sales for every month of this year
		/// and the last).
		/// </summary>
		public async Task<int> SyncAll ()
		{
			await syncCasosCloud ();
			await syncLaborVentasCloud ();
			// Runs only after both uploads have been awaited, so local rows still at Synced 0 have
			// already been sent.
			dbhelper.CleanDatabase (true);
			await syncWSFormaContacto ();
			await syncWSTipoProspecto ();
			await syncWSProyecto ();
			await syncWSProyectoTipo ();
			await syncWSRangoInventario ();
			await syncWSStatusAtencion ();
			await syncWSPromocion ();
			await syncWSMercado ();
			await syncWSRegion ();
			await syncWSUser ();
			await syncWSCliente ();
			await syncWSCarteraSnapshot ();
			await syncWSCaso ();
			await syncWSLaborVenta ();

			// Called with zero year and month and null ids before the loops below refill these
			// four tables.
			dbhelper.ClearVentasAnualesMercado (0, 0);
			dbhelper.ClearVentasAnualesRegion (0, 0, null);
			dbhelper.ClearVentasAnualesVendedor (0, 0, null);
			dbhelper.ClearVentasAnualesCliente (0, 0, null);
			// Covers the previous and the current year, 12 months each: 24 passes. Each pass makes
			// one market call, one call per stored market, one per stored region and one client
			// call. With 3 markets and 5 regions that is 10 calls a month, 240 in all.
			for (int year = DateTime.Now.Year - 1; year <= DateTime.Now.Year; year++) {
				for (int month = 1; month <= 12; month++) {
					await syncWSVentasAnualesMercado (year, month);
					// Reads the markets that syncWSMercado saved earlier. ToList takes them before
					// the awaits inside the loop run.
					foreach (var m in dbhelper.database.Table<DBMercado> ().ToList ())
						await syncWSVentasAnualesRegion (year, month, m.MercadoId.ToString ());
					foreach (var r in dbhelper.database.Table<DBRegion> ().ToList ())
						await syncWSVentasAnualesVendedor (year, month, r.RegionId.ToString ());
					// Client totals are fetched only for the signed-in salesperson, whose id is
					// kept under sessionVendedorId.
					await syncWSVentasAnualesCliente (year, month, App.InMemorySettings ["sessionVendedorId"].ToString ());
				}
			}
			// Returns 1 whenever it finishes. A failure in any awaited call surfaces as an
			// exception and stops the remaining steps.
			return 1;
		}

		/// <summary>
		/// Uploads the cases saved here since their last sync (Synced 0); each one the service took
		/// gets its server number and is marked synced.
		/// </summary>
		async Task<int> syncCasosCloud ()
		{
			var casos = dbhelper.database.Table<DBCaso> ().Where (c => c.Synced == 0).ToList ();
			// Cast is only a reference conversion, so each DBCaso goes out as itself, seen as a
			// WSCaso, and throws if the types are unrelated.
			List<CasoUpdateResult> results = await DRARITIAService.UpdateCasos (casos.Cast<WSCaso> ().ToList ());

			// Results without UpdatedOK are skipped, and those cases keep Synced 0.
			foreach (var r in results.Where (r => r.UpdatedOK)) {
				// First throws if the service returns a CaseLocalId that was not in the uploaded
				// list.
				var caso = casos.First (c => c.CasoLocalId == r.CaseLocalId);
				caso.CaseNum = r.CaseNum;
				caso.Synced = 1;
				dbhelper.UpdateCaso (caso);
			}
			return 1;
		}

		/// <summary>
		/// The same for the sales labours (Synced 0), sent with their local id in LocalId.
		/// </summary>
		async Task<int> syncLaborVentasCloud ()
		{
			var labores = dbhelper.database.Table<DBLaborVenta> ().Where (l => l.Synced == 0).ToList ();
			// The local id is copied into the LocalId field that is sent. Results are matched back
			// below by LaborVentaLocalId.
			labores.ForEach (l => l.LocalId = l.LaborVentaLocalId);
			List<LaborVentaUpdateResult> results = await updateLaborVentasCloudData (labores.Cast<WSLaborVenta> ().ToList ());

			foreach (var r in results.Where (r => r.UpdatedOK)) {
				var labor = labores.First (l => l.LaborVentaLocalId == r.LaborVentaLocalId);
				labor.LaborVentaId = r.LaborVentaId;
				// SyncedStatus takes the service's SyncType, and SyncedOn records the device's
				// local time.
				labor.SyncedStatus = r.SyncType;
				labor.SyncedOn = DateTime.Now;
				labor.Synced = 1;
				dbhelper.UpdateLaborVenta (labor);
			}
			return 1;
		}

		/// <summary>
		/// Static and shared by every DataSync instance. It must be assigned before SyncAll or any
		/// sync method runs.
		/// </summary>
		public static DBHelper dbhelper;

		 async Task<int> syncWSCarteraSnapshot ()
		{
			WSApiCall wscall = new WSApiCall ();
			List<WSCarteraSnapshot> carteras = await wscall.getAllCarteras();

			dbhelper.AddCarteraSnapshot(carteras);

			return 1;
		}

		 async Task<int> syncWSCaso ()
		{
			WSApiCall wscall = new WSApiCall ();
			List<DBCaso> caso = await wscall.getAllCasos();
			dbhelper.AddCaso(caso);

			return 1;
		}

		 async Task<int> syncWSCliente ()
		{
			WSApiCall wscall = new WSApiCall ();
			List<WSCliente> cliente = await wscall.getAllClientes();

			// Clients are stored through ModelParser rather than passed straight to dbhelper.
			ModelParser.SaveClientes (cliente);

			return 1;
		}
		 async Task<int> syncWSFormaContacto ()
		{
			WSApiCall wscall = new WSApiCall ();
			List<DBFormaContacto> forma = await wscall.getAllFormasContacto();
			dbhelper.AddFormaContacto(forma);

			return 1;
		}

		 async Task<int> syncWSLaborVenta ()
		{			
			WSApiCall wscall = new WSApiCall ();
			List<DBLaborVenta> lab = await wscall.getAllLaborVenta();
			dbhelper.AddLaborVenta(lab);

			return 1;
		}

		 /// <summary>
		 /// A thin wrapper: it returns the service's per-labour results unchanged for
		 /// syncLaborVentasCloud to apply.
		 /// </summary>
		 async Task<List<LaborVentaUpdateResult>> updateLaborVentasCloudData (List<WSLaborVenta> lbs)
		{
			WSApiCall wscall = new WSApiCall ();
			return await wscall.updateLaborVentasCloudData (lbs);
		}

		 async Task<int> syncWSMercado ()
		{
			WSApiCall wscall = new WSApiCall ();
			List<WSMercado> mer = await wscall.getAllMercados();

			ModelParser.SaveMercados (mer);

			return 1;
		}
		 async Task<int> syncWSPromocion ()
		{
			WSApiCall wscall = new WSApiCall ();
			List<WSPromocion> prom = await wscall.getAllPromocions ();
			dbhelper.AddPromocion(prom);

			return 1;
		}
		 async Task<int> syncWSProyecto ()
		{
			WSApiCall wscall = new WSApiCall ();
			List<DBProyecto> proy = await wscall.getAllProyectos ();
			dbhelper.AddProyecto(proy);

			return 1;
		}
		 async Task<int> syncWSProyectoTipo ()
		{
			WSApiCall wscall = new WSApiCall ();
			List<DBProyectoTipo> proytipo = await wscall.getAllProyectoTipos ();
			dbhelper.AddProyectoTipo(proytipo);

			return 1;
		}
		 async Task<int> syncWSRangoInventario ()
		{
			WSApiCall wscall = new WSApiCall ();
			List<DBRangoInventario> rango = await wscall.getAllRangoInventario ();
			dbhelper.AddRangoInventario(rango);

			return 1;
		}

		 async Task<int> syncWSRegion ()
		{
			WSApiCall wscall = new WSApiCall ();
			List<WSRegion> reg = await wscall.getAllRegions ();

			ModelParser.SaveRegiones (reg);

			return 1;
		}

		 async Task<int> syncWSStatusAtencion ()
		{
			WSApiCall wscall = new WSApiCall ();
			List<DBStatusAtencion> sta = await wscall.getAllStatusAtencion ();
			dbhelper.AddStatusAtencion(sta);

			return 1;
		}
		 async Task<int> syncWSTipoProspecto ()
		{
			WSApiCall wscall = new WSApiCall ();
			List<DBTipoProspecto> prosp = await wscall.getAllTiposProspecto ();
			dbhelper.AddTipoProspecto(prosp);

			return 1;
		}

		 async Task<int> syncWSUser ()
		{
			WSApiCall wscall = new WSApiCall ();
			List<User> cloudData = await wscall.getAllVendedores ();
			dbhelper.AddVendedor(cloudData);

			return 1;
		}
		 /// <summary>
		 /// Fetches by year, month and salesperson.
		 /// </summary>
		 async Task<int> syncWSVentasAnualesCliente (int year, int month, string vendedorId)
		{
			WSApiCall wscall = new WSApiCall ();
			// Called once a month with the session salesperson's id, and the rows are added
			// through dbhelper.
			List<WSVentasAnualesCliente> clientetotal = await wscall.getSumaPorVendedorPresupuesto(year,month,vendedorId);
			dbhelper.AddVentasAnualesCliente(clientetotal);

			return 1;
		}
		 async Task<int> syncWSVentasAnualesMercado (int year, int month)
		{
			WSApiCall wscall = new WSApiCall ();
			// Market totals are requested by year and month alone. Their region and salesperson
			// breakdowns are fetched separately, per market and per region.
			List<WSVentasAnualesMercado> vam = await wscall.getSumaPorMercadoPresupuesto(year,month);

			ModelParser.SaveVentasAnualesMercado (vam);

			return 1;
		}
		 async Task<int> syncWSVentasAnualesRegion (int year, int month,string mercadoId)
		{
			WSApiCall wscall = new WSApiCall ();
			List<WSVentasAnualesRegion> regiones = await wscall.getSumaPorRegionPresupuesto(year,month,mercadoId);

			ModelParser.SaveVentasAnualesRegion (regiones);

			return 1;
		}
		 async Task<int> syncWSVentasAnualesVendedor(int year, int month,string regionId)
		{
			WSApiCall wscall = new WSApiCall ();
			List<WSVentasAnualesVendedor> vendedores = await wscall.getSumaPorVendedorPorRegionPresupuesto(year,month,regionId);

			ModelParser.SaveVentasAnualesVendedor (vendedores);

			return 1;
		}

	}
}
