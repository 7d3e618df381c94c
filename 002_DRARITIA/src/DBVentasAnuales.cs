/*
 * Holds per-month sales and target rows at three levels, region, vendedor and cliente, as SQLite
 * tables. Each table is keyed by an auto-increment Id, so nothing stops two rows with the same
 * entity, Year and Month. The Ignore properties are not stored as columns; they give int and
 * Nombre views over the stored decimal and name columns.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using SQLite;

namespace DRARITIA
{
	public class DBVentasAnualesRegion
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }

		/// <summary>
		/// RegionId and MercadoId are text here, while DBRegion and DBMercado store them as int, so
		/// matching rows across tables needs a conversion.
		/// </summary>
		public String RegionId { get; set; }
		public int Year { get; set; }
		public int Month { get; set; }
		public String MercadoId { get; set; }

		public String RegionName { get; set; }
		public decimal TotalMeta { get; set; }
		public decimal TotalVenta { get; set; }
		public decimal Diferencia { get; set; }
		public DateTime UltimaActualizacion { get; set; }
		/// <summary>
		/// The getter truncates toward zero, so a TotalVenta of 1234.99 reads as 1234. A value
		/// beyond the int range makes the cast throw OverflowException.
		/// </summary>
		[Ignore] public int Venta { get { return (int)TotalVenta; } set { TotalVenta = value; } }
		[Ignore] public int Meta { get { return (int)TotalMeta; } set { TotalMeta = value; } }
		[Ignore] public string Nombre { get { return RegionName; } set { RegionName = value; } }
	}

	public class WSVentasAnualesVendedor
	{
		public String VendedorId { get; set; }
		public String RegionId { get; set; }
		public String VendedorName { get; set; }
		public int Year { get; set; }
		public int Month { get; set; }
		public decimal TotalMeta { get; set; }
		public decimal TotalVenta { get; set; }
		public decimal Diferencia { get; set; }
	}

	public class DBVentasAnualesVendedor
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }

		public String VendedorId { get; set; }
		public int Year { get; set; }
		public int Month { get; set; }
		public String RegionId { get; set; }

		public String VendedorName { get; set; }
		public decimal TotalMeta { get; set; }
		public decimal TotalVenta { get; set; }
		public decimal Diferencia { get; set; }
		public DateTime UltimaActualizacion { get; set; }
		[Ignore] public int Venta { get { return (int)TotalVenta; } set { TotalVenta = value; } }
		[Ignore] public int Meta { get { return (int)TotalMeta; } set { TotalMeta = value; } }
		[Ignore] public string Nombre { get { return VendedorName; } set { VendedorName = value; } }
	}

	public class WSVentasAnualesCliente
	{
		public String VendedorId { get; set; }
		public String ClienteId { get; set; }
		public String ClienteName { get; set; }
		public int Year { get; set; }
		public int Month { get; set; }
		public decimal TotalVenta { get; set; }
		public decimal VendedorMeta { get; set; }
	}

	/// <summary>
	/// Unlike the other two tables, this one stores no target: the VendedorMeta field of
	/// WSVentasAnualesCliente has no column here.
	/// </summary>
	public class DBVentasAnualesCliente
	{
		[PrimaryKey, AutoIncrement]
		public int id { get; set; }

		public String ClienteId { get; set; }
		public int Year { get; set; }
		public int Month { get; set; }
		public String VendedorId { get; set; }

		public String ClienteName { get; set; }
		public decimal TotalVenta { get; set; }
		public DateTime UltimaActualizacion { get; set; }
		[Ignore] public int Venta { get { return (int)TotalVenta; } set { TotalVenta = value; } }
		[Ignore] public string Nombre { get { return ClienteName; } set { ClienteName = value; } }
	}
}
