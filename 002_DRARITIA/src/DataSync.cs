using System;
using System.Threading.Tasks;
using System.Net.Http;
using System.Collections.Generic;
using Newtonsoft.Json;
using Xamarin;

namespace DRARITIA {
/// <summary>
/// Pulls each entity list from the web service through a fresh WSApiCall per call. Every sync
/// method returns 1 once its awaited call completes; the count is not tied to how many rows were
/// stored.
/// </summary>
public class DataSync {
		/// <summary>
		/// Static and shared by every instance; it must be assigned before syncWSCarteraSnapshot
		/// runs or that call throws.
		/// </summary>
		public static DBHelper dbhelper;

		 async Task<int> syncWSCarteraSnapshot ()
		{
			WSApiCall wscall = new WSApiCall ();
			List<WSCarteraSnapshot> carteras = await wscall.getAllCarteras();

			var carterasresult = dbhelper.SaveCarteraSnapshots(carteras);

			return 1;
		}

		 /// <summary>
		 /// Fetches casos but stores nothing locally; the same holds for the other methods that
		 /// only await the call.
		 /// </summary>
		 async Task<int> syncWSCaso ()
		{
			WSApiCall wscall = new WSApiCall ();
			List<DBCaso> caso = await wscall.getAllCasos();

			return 1;
		}

		 async Task<int> syncWSCliente ()
		{
			WSApiCall wscall = new WSApiCall ();
			List<WSCliente> cliente = await wscall.getAllClientes();

			var resultClientes = ModelParser.SaveClientes (cliente);

			return 1;
		}
		 async Task<int> syncWSFormaContacto ()
		{
			WSApiCall wscall = new WSApiCall ();
			List<DBFormaContacto> forma = await wscall.getAllFormasContacto();

			return 1;
		}

		 async Task<int> syncWSLaborVenta ()
		{			
			WSApiCall wscall = new WSApiCall ();
			List<DBLaborVenta> lab = await wscall.getAllLaborVenta();

			return 1;
		}

		 /// <summary>
		 /// Pushes sales activities to the service and hands back its per-item results unchanged,
		 /// with no local save here.
		 /// </summary>
		 async Task<List<LaborVentaUpdateResult>> updateLaborVentasCloudData (List<WSLaborVenta> lbs)
		{
			WSApiCall wscall = new WSApiCall ();
			List<LaborVentaUpdateResult> labResult = await wscall.updateLaborVentasCloudData (lbs);

			return labResult;
		}

		 async Task<int> syncWSMercado ()
		{
			WSApiCall wscall = new WSApiCall ();
			List<WSMercado> mer = await wscall.getAllMercados();

			var resultMer = ModelParser.SaveMercados (mer);

			return 1;
		}
		 async Task<int> syncWSPromocion ()
		{
			WSApiCall wscall = new WSApiCall ();
			List<WSPromocion> prom = await wscall.getAllPromocions ();

			return 1;
		}
		 async Task<int> syncWSProyecto ()
		{
			WSApiCall wscall = new WSApiCall ();
			List<DBProyecto> proy = await wscall.getAllProyectos ();

			return 1;
		}
		 async Task<int> syncWSProyectoTipo ()
		{
			WSApiCall wscall = new WSApiCall ();
			List<DBProyectoTipo> proytipo = await wscall.getAllProyectoTipos ();

			return 1;
		}
		 async Task<int> syncWSRangoInventario ()
		{
			WSApiCall wscall = new WSApiCall ();
			List<DBRangoInventario> rango = await wscall.getAllRangoInventario ();

			return 1;
		}

		 async Task<int> syncWSRegion ()
		{
			WSApiCall wscall = new WSApiCall ();
			List<WSRegion> reg = await wscall.getAllRegions ();

			var resultReg = ModelParser.SaveRegiones (reg);

			return 1;
		}

		 async Task<int> syncWSStatusAtencion ()
		{
			WSApiCall wscall = new WSApiCall ();
			List<DBStatusAtencion> sta = await wscall.getAllStatusAtencion ();

			return 1;
		}
		 async Task<int> syncWSTipoProspecto ()
		{
			WSApiCall wscall = new WSApiCall ();
			List<DBTipoProspecto> prosp = await wscall.getAllTiposProspecto ();

			return 1;
		}

		 async Task<int> syncWSUser ()
		{
			WSApiCall wscall = new WSApiCall ();
			List<User> cloudData = await wscall.getAllVendedores ();

			return 1;
		}
		 /// <summary>
		 /// Fetches by year, month and salesperson; the result is not saved locally.
		 /// </summary>
		 async Task<int> syncWSVentasAnualesCliente (int year, int month, string vendedorId)
		{
			WSApiCall wscall = new WSApiCall ();
			List<WSVentasAnualesCliente> clientetotal = await wscall.getSumaPorVendedorPresupuesto(year,month,vendedorId);

			return 1;
		}
		 async Task<int> syncWSVentasAnualesMercado (int year, int month)
		{
			WSApiCall wscall = new WSApiCall ();
			List<WSVentasAnualesMercado> vam = await wscall.getSumaPorMercadoPresupuesto(year,month);

			var resultVAM = ModelParser.SaveVentasAnualesMercado (vam);

			return 1;
		}
		 /// <summary>
		 /// The mercadoId scopes totals to one market's regions, so each market needs its own call.
		 /// </summary>
		 async Task<int> syncWSVentasAnualesRegion (int year, int month,string mercadoId)
		{
			WSApiCall wscall = new WSApiCall ();
			List<WSVentasAnualesRegion> vav = await wscall.getSumaPorRegionPresupuesto(year,month,mercadoId);

			var resultVAV = ModelParser.SaveVentasAnualesRegion (vav);

			return 1;
		}
		 /// <summary>
		 /// Drills down one level below the region sync: the regionId passed in scopes totals to
		 /// that region's salespeople.
		 /// </summary>
		 async Task<int> syncWSVentasAnualesVendedor(int year, int month,string regionId)
		{
			WSApiCall wscall = new WSApiCall ();
			List<WSVentasAnualesVendedor> var = await wscall.getSumaPorVendedorPorRegionPresupuesto(year,month,regionId);

			var resultVAR = ModelParser.SaveVentasAnualesVendedor (var);

			return 1;
		}

	}
}
