/*
 * One market's monthly target, sale and difference, kept as a SQLite row under a local
 * auto-incremented Id, with unmapped whole-number aliases for the screens.
 */
using System;
using SQLite;

namespace DRARITIA
{
    public class DBVentasAnualesMercado
    {
        [PrimaryKey,AutoIncrement]
        public int Id { get; set; }
        public string MercadoId { get; set; }
        public int Year { get; set; }
        public int Month { get; set; }
        public string MercadoName { get; set; }
        public decimal TotalMeta { get; set; }
        public decimal TotalVenta { get; set; }
        public decimal Diferencia { get; set; }
        public DateTime UltimaActualizacion{ get; set;}
        // The sale, target and label under the names the sales screens read.
        [Ignore] public int Venta { get { return (int)TotalVenta; } set { TotalVenta = value; } }
        /// <summary>
        /// The int getters truncate the decimal totals toward zero, so a TotalMeta of 1234.9 reads
        /// as 1234; the setters store whole numbers back.
        /// </summary>
        [Ignore] public int Meta { get { return (int)TotalMeta; } set { TotalMeta = value; } }
        [Ignore] public string Nombre { get { return MercadoName; } set { MercadoName = value; } }
    }
}
