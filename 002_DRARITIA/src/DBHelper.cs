/*
 * Keeps the app's local SQLite store. SetupDatabase opens the file connection and creates the
 * tables. The Add methods copy rows from the API types (WS* and User) or from ready-made DB*
 * objects into the store. The Clear methods empty or prune tables, and the Update methods write
 * back edited labor and case rows. Every method shares the one connection in the database field,
 * so SetupDatabase has to run before any of them. AddLaborVenta and AddCaso mark incoming rows
 * Synced = 1 and stamp them now, and ClearLaborVenta and ClearCaso remove only synced rows older
 * than fourteen days.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using SQLite;

namespace DRARITIA
{
    public partial class DBHelper
    {
        /// <summary>
        /// Null until SetupDatabase assigns it, and every other method dereferences it directly, so
        /// calling any of them first throws a NullReferenceException.
        /// </summary>
        public SQLiteConnection database;

        public DBHelper()
        {

        }

        /// <summary>
        /// In sqlite-net, CreateTable creates a table only when it is missing and adds new columns
        /// to an existing one, so running this on every launch keeps the rows already stored.
        /// </summary>
        public void SetupDatabase()
        {
            // The file sits in the LocalApplicationData folder under a fixed name, so each run
            // opens the same file and finds the data left by earlier runs.
            var path = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "SQLite_DRARITIA.db");
            this.database = new SQLiteConnection(path);

            database.CreateTable<DBAlert> ();
            database.CreateTable<DBError> ();
            database.CreateTable<DBRuta> ();
            database.CreateTable<DBVendedor> ();
            database.CreateTable<DBCliente> ();
            database.CreateTable<DBConfiguracion> ();
            database.CreateTable<DBPromocion> ();
            database.CreateTable<DBColor> ();
            database.CreateTable<DBInventario> ();
            database.CreateTable<DBBitacora> ();
            database.CreateTable<DBCarteraSnapshot> ();
            database.CreateTable<DBVentasAnualesMercado> ();
            database.CreateTable<DBVentasAnualesRegion> ();
            database.CreateTable<DBVentasAnualesVendedor> ();
            database.CreateTable<DBVentasAnualesCliente> ();
            database.CreateTable<DBOperativosVendedor> ();
            database.CreateTable<DBOperativosRegion> ();
            database.CreateTable<DBOperativosMercado> ();
            database.CreateTable<DBProyecto> ();
            database.CreateTable<DBStatusAtencion> ();
            database.CreateTable<DBTipoProspecto> ();
            database.CreateTable<DBFormaContacto> ();
            database.CreateTable<DBProyectoTipo> ();
            database.CreateTable<DBLaborVenta> ();
            database.CreateTable<DBRangoInventario> ();
            database.CreateTable<DBMercado> ();
            database.CreateTable<DBRegion> ();
            database.CreateTable<DBCaso> ();
        }

        /// <summary>
        /// With includeCatalogs false, only the four calls at the end run. Tables not named
        /// anywhere here keep their rows either way, such as DBAlert, DBError, DBConfiguracion and
        /// the DBVentasAnuales* and DBOperativos* tables.
        /// </summary>
        public void CleanDatabase(bool includeCatalogs)
        {
            if (includeCatalogs) {
                ClearMercados ();
                ClearPromociones ();
                ClearRegiones ();
                ClearVendedores ();

                ClearFormaContacto ();
                ClearProyecto ();
                ClearStatusAtencion ();
                ClearTipoProspecto ();
                ClearRangoInventario ();
                ClearProyectoTipo ();
            }



            // ClearLaborVenta and ClearCaso keep unsynced rows and anything updated in the last 14
            // days, ClearCarteraSnapshot applies only the age rule, and ClearCliente empties its
            // table outright.
            ClearLaborVenta ();
            ClearCliente ();
            ClearCaso ();
            ClearCarteraSnapshot ();
        }

        /// <summary>
        /// CleanDatabase calls none of the four ClearVentasAnuales methods, and each one empties
        /// its whole table.
        /// </summary>
        public void ClearVentasAnualesMercado(int year, int month)
        {
            database.DeleteAll<DBVentasAnualesMercado>();
        }

        public void ClearVentasAnualesRegion(int year, int month, string mercadoId)
        {
            database.DeleteAll<DBVentasAnualesRegion>();
        }

        public void ClearVentasAnualesVendedor(int year, int month, string regionId)
        {
            database.DeleteAll<DBVentasAnualesVendedor>();
        }

        public void ClearVentasAnualesCliente(int year, int month, string vendedorId)
        {
            database.DeleteAll<DBVentasAnualesCliente>();
        }

        /// <summary>
        /// Each catalog Clear method below empties one table with DeleteAll, and CleanDatabase
        /// calls them only when includeCatalogs is true.
        /// </summary>
        public void ClearMercados()
        {
            database.DeleteAll<DBMercado>();
        }

        public void ClearPromociones()
        {
            database.DeleteAll<DBPromocion>();
        }

        public void ClearRegiones()
        {
            database.DeleteAll<DBRegion>();
        }

        public void ClearVendedores()
        {
            database.DeleteAll<DBVendedor>();
        }

        public void ClearFormaContacto()
        {
            database.DeleteAll<DBFormaContacto>();
        }

        public void ClearProyecto()
        {
            database.DeleteAll<DBProyecto>();
        }

        public void ClearStatusAtencion()
        {
            database.DeleteAll<DBStatusAtencion>();
        }

        public void ClearTipoProspecto()
        {
            database.DeleteAll<DBTipoProspecto>();
        }

        public void ClearRangoInventario()
        {
            database.DeleteAll<DBRangoInventario>();
        }

        public void ClearProyectoTipo()
        {
            database.DeleteAll<DBProyectoTipo>();
        }

        public void ClearLaborVenta()
        {
            // Delete synced records older than two weeks
            var limit = DateTime.Now.AddDays(-14);

            // Example: run at 10:00 on the 15th, the limit is 10:00 on the 1st. A synced row
            // stamped 09:59 on the 1st is removed, one stamped 10:00 stays because the test is
            // strictly earlier, and an unsynced row of any age stays.
            var toDelete = (from te in database.Table<DBLaborVenta>()
                            where (te.Synced == 1 &&
                              te.UltimaActualizacion < limit)
                            select te);

            foreach (var d in toDelete) {
                // Both attached files are removed: the Telerik6ClientName file when set, and the
                // response file.
                if (d.Telerik6ClientName != null) {
                    DBFileHelper.DeleteFile (d.Telerik6ClientName);
                }
                DBFileHelper.DeleteFile (d.ResponseFileName);
                // The row goes only after its files are removed, so a throwing DeleteFile leaves the
                // row in place for the next cleanup.
                database.Delete<DBLaborVenta> (d.Id);
            }
        }


        /// <summary>
        /// Unlike ClearLaborVenta and ClearCaso, this removes every client with no age or Synced
        /// test.
        /// </summary>
        public void ClearCliente()
        {
            database.DeleteAll<DBCliente>();
        }

        /// <summary>
        /// Follows the same Synced == 1 and 14-day rule as ClearLaborVenta, but a case has only its
        /// ResponseFileName file to remove, and that file goes before the row.
        /// </summary>
        public void ClearCaso()
        {
            // Delete synced records older than two weeks
            var limit = DateTime.Now.AddDays(-14);

            var toDelete = (from te in database.Table<DBCaso>()
                            where (te.Synced == 1 &&
                              te.UltimaActualizacion < limit)
                            select te);

            foreach (var d in toDelete) {
                DBFileHelper.DeleteFile (d.ResponseFileName);
                database.Delete<DBCaso> (d.Id);
            }
        }

        /// <summary>
        /// Snapshots have no Synced test, so any snapshot whose UltimaActualizacion is older than
        /// 14 days goes, even if no newer one has replaced it.
        /// </summary>
        public void ClearCarteraSnapshot()
        {
            // Delete snapshots older than two weeks
            var limit = DateTime.Now.AddDays(-14);

            var toDelete = (from te in database.Table<DBCarteraSnapshot>()
                            where (te.UltimaActualizacion < limit)
                            select te);

            // ToList reads every matching row before the first Delete, and Delete(d) removes each
            // row by its primary key.
            foreach (var d in toDelete.ToList()) {
                database.Delete(d);
            }
        }

        // Adding from the API

        public void AddVentasAnualesMercado(List<WSVentasAnualesMercado> ventas)
        {
            // Each row is stamped with the local time of insertion. No transaction wraps the loop,
            // so each Insert commits on its own and an exception partway leaves the earlier rows
            // stored.
            foreach (var item in ventas)
            {
                var db = new DBVentasAnualesMercado() {
                    TotalVenta = item.TotalVenta,
                    MercadoId = item.MercadoId,
                    MercadoName = item.MercadoName,
                    Diferencia = item.Diferencia,
                    TotalMeta = item.TotalMeta,
                    Month = item.Month,
                    Year = item.Year,
                    UltimaActualizacion = DateTime.Now
                };

                System.Diagnostics.Debug.WriteLine("AddVentasAnualesMercado Adding DB: {0}", db.Id);

                database.Insert(db);
            }
        }

        /// <summary>
        /// Each level keeps its parent's id: region rows carry MercadoId, vendedor rows carry
        /// RegionId and client rows carry VendedorId.
        /// </summary>
        public void AddVentasAnualesRegion(List<WSVentasAnualesRegion> ventas)
        {
            foreach (var item in ventas)
            {
                var db = new DBVentasAnualesRegion() {
                    TotalVenta = item.TotalVenta,
                    MercadoId = item.MercadoId,
                    Diferencia = item.Diferencia,
                    RegionId = item.RegionId,
                    RegionName = item.RegionName,
                    TotalMeta = item.TotalMeta,
                    Month = item.Month,
                    Year = item.Year,
                    UltimaActualizacion = DateTime.Now
                };

                System.Diagnostics.Debug.WriteLine("AddVentasAnualesRegion Adding DB: {0}", db.Id);

                database.Insert(db);
            }
        }

        public void AddVentasAnualesVendedor(List<WSVentasAnualesVendedor> ventas)
        {
            foreach (var item in ventas)
            {
                var db = new DBVentasAnualesVendedor() {
                    TotalVenta = item.TotalVenta,
                    Diferencia = item.Diferencia,
                    RegionId = item.RegionId,
                    VendedorId = item.VendedorId,
                    VendedorName = item.VendedorName,
                    TotalMeta = item.TotalMeta,
                    Month = item.Month,
                    Year = item.Year,
                    UltimaActualizacion = DateTime.Now
                };

                System.Diagnostics.Debug.WriteLine("AddVentasAnualesVendedor Adding DB: {0}", db.Id);

                database.Insert(db);
            }
        }

        /// <summary>
        /// Client rows carry no Diferencia or TotalMeta, unlike the mercado, region and vendedor
        /// levels.
        /// </summary>
        public void AddVentasAnualesCliente(List<WSVentasAnualesCliente> ventas)
        {
            foreach (var item in ventas)
            {
                var db = new DBVentasAnualesCliente() {
                    TotalVenta = item.TotalVenta,
                    VendedorId = item.VendedorId,
                    ClienteId = item.ClienteId,
                    ClienteName = item.ClienteName,
                    Month = item.Month,
                    Year = item.Year,
                    UltimaActualizacion = DateTime.Now
                };

                System.Diagnostics.Debug.WriteLine("AddVentasAnualesCliente Adding DB: {0}", db.id);

                database.Insert(db);
            }
        }


        /// <summary>
        /// Runs inside RunInTransaction, so if any Insert throws, sqlite-net rolls back the whole
        /// batch and rethrows, and none of these mercados is left half-loaded.
        /// </summary>
        public void AddMercado(List<WSMercado> mercados)
        {
            database.RunInTransaction(() => {
            foreach (var m in mercados)
            {
                var db = new DBMercado() {
                    MercadoId = m.MercadoId,
                    SelvinixId = m.SelvinixId,
                    MercadoDesc = m.MercadoDesc,
                    GerenteId = m.GerenteId,
                    UltimaActualizacion = DateTime.Now
                };

                System.Diagnostics.Debug.WriteLine("AddMercado Adding DB: {0}", db.MercadoId);
                database.Insert (db);
            }
            });
        }

        /// <summary>
        /// No transaction here, so a failing Insert keeps the promotions already written.
        /// LastUpdatedOn keeps the value received, while UltimaActualizacion records when the row
        /// arrived locally.
        /// </summary>
        public void AddPromocion(List<WSPromocion> promociones)
        {
            foreach (var item in promociones)
            {
                var db = new DBPromocion() {
                    Identificador = item.Identificador,
                    Compania = item.Compania,
                    Familia = item.Familia,
                    Peso = item.Peso,
                    Color = item.Color,
                    TipoProducto = item.TipoProducto,
                    TipoPromocion = item.TipoPromocion,
                    GroupCode = item.GroupCode,
                    PrecioBase = item.PrecioBase,
                    PrecioMasIVA = item.PrecioMasIVA,
                    Inventarios = item.Inventarios,
                    PagoContado = item.PagoContado,
                    DescuentosDelCliente = item.DescuentosDelCliente,
                    TipoCambio = item.TipoCambio,
                    NoAplicaconotraspromociones = item.NoAplicaconotraspromociones,
                    Pagodeflete = item.Pagodeflete,
                    IniciaVigencia = item.IniciaVigencia,
                    TerminaVigencia = item.TerminaVigencia,
                    Descripcion = item.Descripcion,
                    LastUpdatedOn = item.LastUpdatedOn,
                    UltimaActualizacion = DateTime.Now
                };

                System.Diagnostics.Debug.WriteLine("AddPromocion Adding DB: {0}", db.Identificador);

                database.Insert(db);
            }
        }

        /// <summary>
        /// Inserted one by one without a transaction, like AddPromocion, each region stamped with
        /// the local time.
        /// </summary>
        public void AddRegion(List<WSRegion> regiones)
        {
            foreach (var item in regiones)
            {
                var db = new DBRegion() {
                    RegionId = item.RegionId,
                    RegionDesc = item.RegionDesc,
                    MercadoId = item.MercadoId,
                    SelvinixId = item.SelvinixId,
                    GerenteId = item.GerenteId,
                    UltimaActualizacion = DateTime.Now
                };

                System.Diagnostics.Debug.WriteLine("AddRegion Adding DB: {0}", db.RegionId);

                database.Insert(db);
            }
        }

        /// <summary>
        /// CleanDatabase empties this table even when catalogs are kept, so clients are reloaded
        /// through here after any clean.
        /// </summary>
        public void AddCliente(List<WSCliente> clientes)
        {
            foreach (var item in clientes)
            {
                var db = new DBCliente() {
                    ClienteId = item.ClienteId,
                    VendedorId = item.VendedorId,
                    RegionId = item.RegionId,
                    MercadoId = item.MercadoId,
                    ClienteName = item.ClienteName,
                    Address1 = item.Address1,
                    Colonia = item.Colonia,
                    City = item.City,
                    State = item.State,
                    Country = item.Country,
                    ZipCode = item.ZipCode,
                    PhoneNum = item.PhoneNum,
                    Email = item.Email,
                    CurrencyCode = item.CurrencyCode,
                    SelvinixId = item.SelvinixId,
                    UltimaActualizacion = DateTime.Now
                };

                System.Diagnostics.Debug.WriteLine("AddCliente Adding DB: {0}", db.ClienteId);

                database.Insert(db);
            }
        }

        /// <summary>
        /// Reads from User rather than a WS type. A PersonId already stored makes Insert fail on
        /// DBVendedor's primary key, so reloading needs ClearVendedores first.
        /// </summary>
        public void AddVendedor(List<User> vendedores)
        {
            foreach (var item in vendedores)
            {
                var db = new DBVendedor() {
                    PersonId = item.PersonId,
                    SelvinixId = item.SelvinixId,
                    PersonName = item.PersonName,
                    Email = item.Email,
                    RoleId = item.RoleId,
                    RoleName = item.RoleName,
                    Username = item.Username,
                    RegionId = item.RegionId,
                    RegionName = item.RegionName,
                    MercadoId = item.MercadoId,
                    MercadoName = item.MercadoName,
                    ActiveFlag = item.ActiveFlag,
                    UltimaActualizacion = DateTime.Now
                };

                System.Diagnostics.Debug.WriteLine("AddVendedor Adding DB: {0}", db.PersonId);

                database.Insert(db);
            }
        }

        /// <summary>
        /// InsertOrReplace replaces a stored snapshot with the same primary key instead of failing.
        /// The new UltimaActualizacion then restarts that snapshot's 14-day window in
        /// ClearCarteraSnapshot.
        /// </summary>
        public void AddCarteraSnapshot(List<WSCarteraSnapshot> cartera)
        {
            database.RunInTransaction(() => {
            foreach (var item in cartera)
            {
                var db = new DBCarteraSnapshot() {
                    CarteraClientesSnapshotId = item.CarteraClientesSnapshotId,
                    ClienteId = item.ClienteId,
                    ClienteName = item.ClienteName,
                    VendedorId = item.VendedorId,
                    VendedorName = item.VendedorName,
                    RegionId = item.RegionId,
                    RegionName = item.RegionName,
                    MercadoId = item.MercadoId,
                    MercadoName = item.MercadoName,
                    SalesRepList = item.SalesRepList,
                    Corriente = item.Corriente,
                    Hasta30 = item.Hasta30,
                    De31Hasta60 = item.De31Hasta60,
                    De61Hasta90 = item.De61Hasta90,
                    De91Hasta120 = item.De91Hasta120,
                    Mas120 = item.Mas120,
                    Cartera = item.Cartera,
                    VtasContado = item.VtasContado,
                    VtasCredito = item.VtasCredito,
                    LastUpdatedOnServer = item.LastUpdatedOnServer,
                    UltimaActualizacion = DateTime.Now
                };

                System.Diagnostics.Debug.WriteLine("AddCarteraSnapshot Adding DB: {0}", db.CarteraClientesSnapshotId);

                database.InsertOrReplace(db);
            }
            });
        }

        /// <summary>
        /// Catalog rows arrive as DB objects and are inserted unchanged, with whatever Id and
        /// timestamps they carry.
        /// </summary>
        public void AddFormaContacto(List<DBFormaContacto> data)
        {
            database.RunInTransaction(() => {
            foreach (var item in data)
            {
                System.Diagnostics.Debug.WriteLine("AddFormaContacto Adding DB: {0}", item.Id);

                database.Insert(item);
            }
            });
        }

        /// <summary>
        /// The one catalog insert without a transaction, so each row commits separately.
        /// </summary>
        public void AddTipoProspecto(List<DBTipoProspecto> data)
        {
            foreach (var item in data)
            {
                System.Diagnostics.Debug.WriteLine("AddTipoProspecto Adding DB: {0}", item.Id);

                database.Insert(item);
            }
        }

        public void AddStatusAtencion(List<DBStatusAtencion> data)
        {
            database.RunInTransaction(() => {
            foreach (var item in data)
            {
                System.Diagnostics.Debug.WriteLine("AddStatusAtencion Adding DB: {0}", item.Id);

                database.Insert(item);
            }
            });
        }

        public void AddProyecto(List<DBProyecto> data)
        {
            database.RunInTransaction(() => {
            foreach (var item in data)
            {
                System.Diagnostics.Debug.WriteLine("AddProyecto Adding DB: {0}", item.Id);

                database.Insert(item);
            }
            });
        }

        public void AddRangoInventario(List<DBRangoInventario> data)
        {
            database.RunInTransaction(() => {
            foreach (var item in data)
            {
                System.Diagnostics.Debug.WriteLine("AddRangoInventario Adding DB: {0}", item.Id);

                database.Insert(item);
            }
            });
        }

        public void AddProyectoTipo(List<DBProyectoTipo> data)
        {
            database.RunInTransaction(() => {
            foreach (var item in data)
            {
                System.Diagnostics.Debug.WriteLine("AddProyectoTipo Adding DB: {0}", item.Id);

                database.Insert(item);
            }
            });
        }

        public void AddLaborVenta(List<DBLaborVenta> data)
        {
            database.RunInTransaction(() => {
            foreach (var item in data)
            {
                System.Diagnostics.Debug.WriteLine("AddLaborVenta Adding DB: {0}", item.Id);

                // A row with the same LaborVentaId is removed first, so a repeated download
                // replaces the row instead of adding a second one. No Synced check comes before
                // this delete, unlike in AddCaso.
                database.Execute("DELETE FROM DBLaborVenta WHERE LaborVentaId = ?", item.LaborVentaId);
                // Marking the row synced and stamping it now puts it under ClearLaborVenta's rule,
                // so it becomes removable 14 days after this download.
                item.Synced = 1;
                item.UltimaActualizacion = DateTime.Now;
                database.Insert(item);
            }
            });
        }

        public void AddCaso(List<DBCaso> data)
        {
            database.RunInTransaction(() => {
            foreach (var item in data)
            {
                System.Diagnostics.Debug.WriteLine("AddCaso Adding DB: {0}", item.Id);

                // A case changed here and not yet uploaded keeps its local state.
                if (database.ExecuteScalar<int>("SELECT COUNT(*) FROM TBLCasos WHERE CaseNum = ? AND Synced = 0", item.CaseNum) > 0) continue;
                // Example: an incoming CaseNum 7 whose local row has Synced 0 gives COUNT 1 and is
                // skipped. If the local row has Synced 1, the count is 0, so the old row is
                // deleted and the new one inserted with Synced 1.
                database.Execute("DELETE FROM TBLCasos WHERE CaseNum = ?", item.CaseNum);
                item.Synced = 1;
                item.UltimaActualizacion = DateTime.Now;
                database.Insert(item);
            }
            });
        }




        /// <summary>
        /// Inserts the object exactly as given and leaves Synced and UltimaActualizacion to the
        /// caller, unlike AddLaborVenta.
        /// </summary>
        public void AddDBLaborVentas(DBLaborVenta data)
        {
            System.Diagnostics.Debug.WriteLine("AddDBLaborVentas Adding DB: {0}", data.Id);
            database.Insert(data);
        }

        /// <summary>
        /// Update matches on the primary key and leaves UltimaActualizacion as given, while
        /// UpdateLaborVenta below restamps it.
        /// </summary>
        public void UpdateDBLaborVentas(DBLaborVenta data)
        {
            System.Diagnostics.Debug.WriteLine("UpdateDBLaborVentas Updating DB: {0}", data.Id);
            database.Update(data);
        }

        public void UpdateLaborVenta(DBLaborVenta db)
        {
            System.Diagnostics.Debug.WriteLine("UpdateLaborVenta Updating : {0}", db.Id);

            // Restamping pushes back the prune window: a row already at Synced == 1 becomes
            // removable only 14 days after this edit.
            db.UltimaActualizacion = DateTime.Now;

            database.Update(db);
        }

        /// <summary>
        /// Works like UpdateLaborVenta for cases. Synced is left as the caller set it.
        /// </summary>
        public void UpdateCaso(DBCaso db)
        {
            System.Diagnostics.Debug.WriteLine("UpdateCaso Updating : {0}", db.Id);

            db.UltimaActualizacion = DateTime.Now;

            database.Update(db);
        }
    }
}
