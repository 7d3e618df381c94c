/*
 * One lazily made instance reads annual sales rows from the local database: the base queries keep
 * rows of the parsed year and month, and the by-market queries narrow those rows in memory,
 * regions by market id and promoters by the ids of those regions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DRARITIA
{
    /// <summary>
    /// Reads the annual sales stored by the data sync for one year and month: by market, region
    /// and promoter, and regions or promoters of one market.
    /// </summary>
    public class ActionServicio
    {
        /// <summary>
        /// Created on the first GetInstance call and returned to every later caller; the class
        /// holds no other state.
        /// </summary>
        static ActionServicio instance;

        public static ActionServicio GetInstance()
        {
            if (instance == null)
            {
                instance = new ActionServicio();
            }
            return instance;
        }

        public List<DBVentasAnualesMercado> getVentasAnualesMercado(string year, int nivel, int month)
        {
            // Convert.ToInt32 turns a null year into 0 and throws FormatException on non-numeric
            // text, before any query runs.
            var y = Convert.ToInt32(year);
            return GlobalSettings.DBConnection.Table<DBVentasAnualesMercado>().Where(v => v.Year == y && v.Month == month).ToList();
        }

        public List<DBVentasAnualesRegion> getVentasAnualesRegion(string year, int nivel, int month)
        {
            var y = Convert.ToInt32(year);
            return GlobalSettings.DBConnection.Table<DBVentasAnualesRegion>().Where(v => v.Year == y && v.Month == month).ToList();
        }

        public List<DBVentasAnualesRegion> getVentasAnualesRegionByMercado(string year, int month, string mercadoId)
        {
            // The market filter runs in memory after the year and month rows are loaded; a
            // mercadoId with no rows gives an empty list.
            return getVentasAnualesRegion(year, 0, month).Where(v => v.MercadoId == mercadoId).ToList();
        }

        public List<DBVentasAnualesVendedor> getVentasAnualesVendedor(string year, int nivel, int month)
        {
            var y = Convert.ToInt32(year);
            return GlobalSettings.DBConnection.Table<DBVentasAnualesVendedor>().Where(v => v.Year == y && v.Month == month).ToList();
        }

        /// <summary>
        /// The promoters of the regions of that market.
        /// </summary>
        public List<DBVentasAnualesVendedor> getVentasAnualesVendedorByMercado(string year, int month, string mercadoId)
        {
            // If the market has no regions, no promoter row can match, so the result is empty.
            var regiones = getVentasAnualesRegionByMercado(year, month, mercadoId).Select(r => r.RegionId).ToList();
            return getVentasAnualesVendedor(year, 0, month).Where(v => regiones.Contains(v.RegionId)).ToList();
        }
    }
}
