/*
 * Hands the sync each DRARITIAService call one to one, returning the service's task as it is,
 * without awaiting it or catching its errors. The seller id, market, month and year are read
 * afresh each time a method is called, not kept. GetCurrentUser must have stored "loggedUser" and
 * "sessionVendedorId" before the methods that read them run.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DRARITIA
{
	/// <summary>
	/// The sync's calls onto DRARITIAService, one to one; the extra arguments (the signed-in rep, his
	/// market, the current month) come from the session in App.InMemorySettings.
	/// </summary>
	public class WSApiCall
	{
		/// <summary>
		/// The `as` cast gives null when the stored object is not a User, and then getAllClientes
		/// and getAllVendedores throw on MercadoId before the service is reached.
		/// </summary>
		static User Usuario { get { return App.InMemorySettings["loggedUser"] as User; } }
		/// <summary>
		/// ToString is called on the stored value, so an entry that is missing or null makes every
		/// method that passes VendedorId throw.
		/// </summary>
		static string VendedorId { get { return App.InMemorySettings["sessionVendedorId"].ToString(); } }
		/// <summary>
		/// The month is 1 to 12 with no leading zero, so March gives "3". DateTime.Now is read on
		/// each call, so calls made either side of midnight at a month's end ask for different
		/// months.
		/// </summary>
		static string Mes { get { return DateTime.Now.Month.ToString(); } }
		static string Año { get { return DateTime.Now.Year.ToString(); } }

		/// <summary>
		/// Carteras and labores are asked for the current month only, through Mes and Año.
		/// </summary>
		public Task<List<WSCarteraSnapshot>> getAllCarteras() { return DRARITIAService.GetCarteraSnapshotsAsync(VendedorId, Mes, Año); }
		public Task<List<DBCaso>> getAllCasos() { return DRARITIAService.GetCasosAsync(); }
		public Task<List<WSCliente>> getAllClientes() { return DRARITIAService.GetClientesAsync(VendedorId, Usuario.MercadoId.ToString()); }
		public Task<List<DBFormaContacto>> getAllFormasContacto() { return DRARITIAService.GetFormasContactoAsync(); }
		public Task<List<DBLaborVenta>> getAllLaborVenta() { return DRARITIAService.GetLaboresVentaAsync(VendedorId, Mes, Año); }
		/// <summary>
		/// The caller's list goes to the service as it is; the results come back as one
		/// LaborVentaUpdateResult per entry of the returned list.
		/// </summary>
		public Task<List<LaborVentaUpdateResult>> updateLaborVentasCloudData(List<WSLaborVenta> lbs) { return DRARITIAService.UpdateLaboresVenta(lbs); }
		public Task<List<WSMercado>> getAllMercados() { return DRARITIAService.GetMercadosAsync(VendedorId); }
		public Task<List<WSPromocion>> getAllPromocions() { return DRARITIAService.GetPromocionesAsync(); }
		public Task<List<DBProyecto>> getAllProyectos() { return DRARITIAService.GetProyectosAsync(); }
		public Task<List<DBProyectoTipo>> getAllProyectoTipos() { return DRARITIAService.GetProyectosTiposAsync(); }
		public Task<List<DBRangoInventario>> getAllRangoInventario() { return DRARITIAService.GetRangosInventariosAsync(); }
		public Task<List<WSRegion>> getAllRegions() { return DRARITIAService.GetRegionesAsync(); }
		public Task<List<DBStatusAtencion>> getAllStatusAtencion() { return DRARITIAService.GetStatusAtencionAsync(); }
		public Task<List<DBTipoProspecto>> getAllTiposProspecto() { return DRARITIAService.GetTiposProspectoAsync(); }
		public Task<List<User>> getAllVendedores() { return DRARITIAService.GetUsersAsync(Usuario.MercadoId.ToString()); }
		/// <summary>
		/// The seller comes from the argument, not from the session, so any seller's figures can be
		/// asked for. The service takes the id first and year and month after, the reverse of this
		/// method's order.
		/// </summary>
		public Task<List<WSVentasAnualesCliente>> getSumaPorVendedorPresupuesto(int year, int month, string vendedorId) { return DRARITIAService.GetWSVentasAnualesCliente(vendedorId, year, month); }
		/// <summary>
		/// This is the only one of the four totals that takes no id, so it covers every market.
		/// </summary>
		public Task<List<WSVentasAnualesMercado>> getSumaPorMercadoPresupuesto(int year, int month) { return DRARITIAService.GetWSVentasAnualesMercado(year, month); }
		/// <summary>
		/// As in its neighbours, the id moves to the front of the argument list on the way to the
		/// service.
		/// </summary>
		public Task<List<WSVentasAnualesRegion>> getSumaPorRegionPresupuesto(int year, int month, string mercadoId) { return DRARITIAService.GetWSVentasAnualesRegion(mercadoId, year, month); }
		public Task<List<WSVentasAnualesVendedor>> getSumaPorVendedorPorRegionPresupuesto(int year, int month, string regionId) { return DRARITIAService.GetWSVentasAnualesVendedor(regionId, year, month); }
	}
}
