/*
 * Maps one promotion row for sqlite-net. With no Table attribute the table takes the class name,
 * and Identificador is the string primary key. The byte columns and validity DateTimes may be
 * null, while LastUpdatedOn and UltimaActualizacion always hold a date.
 */
using System;
using SQLite;

namespace DRARITIA
{
	public class DBPromocion
	{
		[PrimaryKey]
		public string Identificador { get; set; }

		public string Compania { get; set; }

		public string Familia { get; set; }

		public string Peso { get; set; }

		public string Color { get; set; }

		public string TipoProducto { get; set; }

		public string TipoPromocion { get; set; }

		public string GroupCode { get; set; }

		public string Descripcion { get; set; }

		public byte? PrecioBase { get; set; }

		public byte? PrecioMasIVA { get; set; }

		public byte? Inventarios { get; set; }

		public byte? PagoContado { get; set; }

		public byte? DescuentosDelCliente { get; set; }

		public byte? TipoCambio { get; set; }

		public byte? NoAplicaconotraspromociones { get; set; }

		public byte? Pagodeflete { get; set; }

		public DateTime? IniciaVigencia  { get; set; }

		public DateTime? TerminaVigencia { get; set; }

		public DateTime LastUpdatedOn { get; set; }

		public DateTime UltimaActualizacion { get; set; }
	}
}
